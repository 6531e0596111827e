using System;

namespace Brimelio.Manager.Toolkit
{
	/// <summary>
	/// Provides extension methods for working with <see cref="System.Type"/>.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// Determines whether the type implements a particular interface.
		/// </summary>
		/// <param name="type">The instance of the type.</param>
		/// <param name="ifType">The type of the interface type.</param>
		/// <returns>
		/// true if <paramref name="type"/> is currently implements <paramref name="ifType"/>; otherwise, false.
		/// </returns>
		public static bool Implements(this Type type, Type ifType)
		{
			// Requiring IsInterface means a base class passed as ifType gives false. An interface
			// tested against itself gives true.
			return type != null && ifType != null && ifType.IsInterface && ifType.IsAssignableFrom(type);
		}

		/// <summary>
		/// Determines whether the type implements a particular interface.
		/// </summary>
		/// <param name="type">The instance of the type.</param>
		/// <param name="ifName">Name of interface type (i.e. "Namespace.IInterfaceName, ConcreteInterface.Assembly.Name").</param>
		/// <returns>
		/// true if <paramref name="type"/> is currently implements <paramref name="ifName"/>; otherwise, false.
		/// </returns>
		/// <remarks>NOTE: This method is the safe, "late-bound" approach to validating that an interface is actually implements as part of a dll plugin system.</remarks>
		public static bool Implements(this Type type, string ifName)
		{
			// throwOnError false makes an unknown name return null, so the result is false. Names
			// that are not assembly-qualified are looked up only in the calling assembly and
			// mscorlib.
			Type ifType = Type.GetType(ifName, false);

			return type != null && ifType != null && ifType.IsInterface && ifType.IsAssignableFrom(type);
		}
	}

}
