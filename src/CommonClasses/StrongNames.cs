using System.Reflection;
using System.Security.Permissions;
using System.Security.Policy;

namespace SelvoVan.CommonClasses
{
	public static class StrongNames
	{
		public static StrongName GetStrongName(Assembly assembly)
		{
			AssemblyName assemblyName = assembly.GetName();
			// The name and version are kept too, but DoStrongNamesMatch compares only the key.
			return new StrongName(new StrongNamePublicKeyBlob(assemblyName.GetPublicKey()), assemblyName.Name, assemblyName.Version);
		}

		// Only the public key is compared: a plug-in has another name and version.
		public static bool DoStrongNamesMatch(StrongName strongName, Assembly assembly)
		{
			return strongName.PublicKey.Equals(new StrongNamePublicKeyBlob(assembly.GetName().GetPublicKey()));
		}
	}
}
