/*
 * Finds configuration-control factories in a directory's DLL and EXE files. Each file is first
 * inspected reflection-only for an assembly-level marker attribute. Files that have it and pass a
 * strong-name comparison against this assembly are then fully loaded. Every type in them that
 * carries the same marker is instantiated as a factory. CreateControl then picks a factory from
 * that list by the configuration object's exact runtime type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Windows.Forms;
using SelvoVan.AWPIConfiguration;
using SelvoVan.AWPIConfiguration.AWPIBaseConfiguration;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls.Properties;
using SelvoVan.CommonClasses;

namespace SelvoVan.AWPIConfiguration.AWPIConfigurationControls
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
	public class AWPIConfigurationControlObjectFactoryAttribute : System.Attribute
	{
		public AWPIConfigurationControlObjectFactoryAttribute()
		{
		}
	}

    public class AWPIConfigurationControlsDiscovery
    {
        static AWPIConfigurationControlsDiscovery()
        {
            // Reflection-only loads do not resolve dependencies on their own, so this handler
            // supplies them while attributes and types of inspected files are read.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_ReflectionOnlyAssemblyResolve;
        }

        private static Assembly CurrentDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Resolves by assembly display name, not by a path inside the scanned directory.
            return Assembly.ReflectionOnlyLoad(args.Name);
        }

        public static List<AWPIConfigurationControlObjectFactory> GetAWPIConfigurationControlObjectFactories(string awpiDirectory)
        {
            var list = new List<AWPIConfigurationControlObjectFactory>();

            if (!Directory.Exists(awpiDirectory))
            {
                Trace.WriteLine(string.Format(ResourcesAWPIConfigurationControls.AWPIDirectoryNotFoundMessage, awpiDirectory));
                // Returns null rather than an empty list, so callers can tell a missing directory
                // from a directory that yielded no factories.
                return null;
            }
            
            // DLLs are scanned before EXEs, so DLL factories come first in the list and win ties
            // in CreateControl.
            string[] fileNames = Directory.GetFiles(awpiDirectory, ResourcesAWPIConfigurationControls.DLLSearchPattern);
            FindAWPIConfigurationControlObjectFactories(fileNames, list);
            
            fileNames = Directory.GetFiles(awpiDirectory, ResourcesAWPIConfigurationControls.EXESearchPattern);
            FindAWPIConfigurationControlObjectFactories(fileNames, list);

            if (list.Count <= 0)
            {
                Trace.WriteLine(ResourcesAWPIConfigurationControls.AWPINoObjectFactoriesCreatedMessage);
            }

            return list;
        }

        private static void FindAWPIConfigurationControlObjectFactories(string[] fileNames, List<AWPIConfigurationControlObjectFactory> awpiConfigurationControlObjectFactories)
        {
            // Computed once per batch and compared with each candidate assembly.
            StrongName strongName = StrongNames.GetStrongName(Assembly.GetExecutingAssembly());

            foreach (string file in fileNames)
            {
                try
                {
                    // Reads metadata without running the file's code, so attributes must be read
                    // as CustomAttributeData rather than as instances.
                    Assembly assembly = Assembly.ReflectionOnlyLoadFrom(file);
                    IList<CustomAttributeData> assemblyAttributes = CustomAttributeData.GetCustomAttributes(assembly);

                    if (DoAttributesMatch(assemblyAttributes, typeof(AWPIConfigurationControlObjectFactoryAttribute)))
                    {
                        if (!StrongNames.DoStrongNamesMatch(strongName, assembly))
                        {
                            Trace.WriteLine(string.Format(ResourcesAWPIConfigurationControls.AWPIFailedSecurityCheck, assembly.FullName));
                        }
                        else
                        {
                            Trace.WriteLine(string.Format(ResourcesAWPIConfigurationControls.AWPILoadingAssemblyMessage, file));
                            // Loaded a second time for execution, because types from a
                            // reflection-only load cannot be instantiated.
                            assembly = Assembly.LoadFile(file);
                            CreateObjectFactories(assembly, awpiConfigurationControlObjectFactories);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any failure, such as a file that is not a .NET assembly or a failed type
                    // load or cast, is traced and the scan moves on to the next file; factories
                    // already added stay in the list.
                    Trace.WriteLine(exc.Message);
                }
            }
        }

        private static bool DoAttributesMatch(IList<CustomAttributeData> attributes, Type attributeType)
        {
            foreach (var attribute in attributes)
            {
                // Compared by type name because reflection-only and executable loads yield
                // different Type objects for the same attribute.
                if (attribute.Constructor.DeclaringType.ToString() == attributeType.ToString())
                    return true;
            }

            return false;
        }

        private static void CreateObjectFactories(Assembly assembly, List<AWPIConfigurationControlObjectFactory> awpiConfigurationControlObjectFactories)
        {
            bool found = false;
            
            Type[] types = assembly.GetTypes();
            foreach (Type type in types)
            {
                IList<CustomAttributeData> typeAttributes = CustomAttributeData.GetCustomAttributes(type);

                if (DoAttributesMatch(typeAttributes, typeof(AWPIConfigurationControlObjectFactoryAttribute)))
                {
                    Trace.WriteLine(string.Format(ResourcesAWPIConfigurationControls.AWPIObjectFactoryFoundMessage, type.ToString()));
                    // The instance is made by full type name and cast to the factory base class; a
                    // cast failure ends this assembly's scan via the caller's catch.
                    awpiConfigurationControlObjectFactories.Add((AWPIConfigurationControlObjectFactory)assembly.CreateInstance(type.FullName));
                    found = true;
                }
            }

            if (!found)
            {
                Trace.WriteLine(ResourcesAWPIConfigurationControls.AWPIObjectFactoryNotFoundMessage);
            }
        }

		/// <summary>
		/// Returns the first factory whose ConfigurationType equals the object's exact runtime
		/// type, so a subclass of a handled type does not match; null if none match. Expects a
		/// non-null list and configuration.
		/// </summary>
		public static Control CreateControl(List<AWPIConfigurationControlObjectFactory> awpiConfigurationControlObjectFactories, AWPIBaseConfiguration.AWPIBaseConfiguration awpiBaseConfiguration)
		{
			foreach (AWPIConfigurationControlObjectFactory factory in awpiConfigurationControlObjectFactories)
			{
				if (factory.ConfigurationType == awpiBaseConfiguration.GetType())
				{
					return factory.CreateObject(awpiBaseConfiguration);
				}
			}
			
			return null;
		}
	}
}
