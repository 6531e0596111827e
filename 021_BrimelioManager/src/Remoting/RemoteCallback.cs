/*
 * Defines a callback signature taking a sender string and an untyped payload, returning a bool.
 */
namespace Brimelio.Manager.Remoting
{
	public delegate bool RemoteCallback(string sender, object e);
}
