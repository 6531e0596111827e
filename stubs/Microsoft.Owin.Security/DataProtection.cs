// Stand-in for Microsoft.Owin.Security (not served here): the data-protection interfaces that SignalR.Core's
// DataProtectionProviderProtectedData holds in a field, so its types load. The web console's hub host
// (stubs/Microsoft.Owin.Host.SystemWeb) leaves SignalR on its default protection and supplies no provider.
namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }
}
