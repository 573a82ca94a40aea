/*
 * Tests discovery and control creation against a temporary folder. xUnit builds a new instance for
 * each test, so every test gets its own folder with a random name. It also gets its own listener,
 * which records discovery's Trace output in a StringWriter. Dispose removes the listener before it
 * deletes the folder and its contents, so later tests do not write into this writer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;
using Xunit;

// Marked but not signed with the project's key: discovery must refuse this assembly.
[assembly: AWPIConfigurationControlObjectFactory]

namespace SelvoVan.AWPIConfiguration.AWPIConfigurationControls.Tests
{
	public class AWPIConfigurationControlsDiscoveryTests : IDisposable
	{
		/// <summary>
		/// No discovered factory declares this type, so CreateControl should return null for it.
		/// </summary>
		private class UnhandledConfiguration : AWPIBaseConfiguration.AWPIBaseConfiguration
		{
		}

		private readonly string awpiDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private readonly StringWriter trace = new StringWriter();
		private readonly TextWriterTraceListener listener;

		// A folder with the sample plug-in, a *.dll that is no assembly, an unmarked assembly and this unsigned, marked one.
		public AWPIConfigurationControlsDiscoveryTests()
		{
			string binDirectory = AppDomain.CurrentDomain.BaseDirectory;
			Directory.CreateDirectory(awpiDirectory);
			foreach (string fileName in new[] { "AWPISamplePlugIn.dll", "AWPIBaseConfiguration.dll" })
			{
				// The base configuration assembly is copied beside the plug-in because the
				// plug-in's configuration derives from its class.
				File.Copy(Path.Combine(binDirectory, fileName), Path.Combine(awpiDirectory, fileName));
			}

			File.WriteAllText(Path.Combine(awpiDirectory, "NotAnAssembly.dll"), "not an assembly");
			// This copy is a marked assembly with a known full name, so the refusal test can look
			// for that name in the trace.
			File.Copy(GetType().Assembly.Location, Path.Combine(awpiDirectory, "UnsignedPlugIn.dll"));
			listener = new TextWriterTraceListener(trace);
			Trace.Listeners.Add(listener);
		}

		public void Dispose()
		{
			Trace.Listeners.Remove(listener);
			Directory.Delete(awpiDirectory, true);
		}

		[Fact]
		public void DiscoveryFindsOnlyTheSamplePlugInsFactory()
		{
			List<AWPIConfigurationControlObjectFactory> factories = AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(awpiDirectory);

			// Assert.Single fails unless exactly one factory is found, so the other three dll
			// files must add none.
			Assert.Equal("AWPI sample server", Assert.Single(factories).DisplayName);
		}

		[Fact]
		public void CreateControlUsesTheFactoryOfTheConfigurationsTypeElseNone()
		{
			List<AWPIConfigurationControlObjectFactory> factories = AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(awpiDirectory);
			AWPIBaseConfiguration.AWPIBaseConfiguration configuration = Assert.Single(factories).CreateConfigurationObject();

			PropertyGrid propertyGrid = Assert.IsType<PropertyGrid>(AWPIConfigurationControlsDiscovery.CreateControl(factories, configuration));
			Assert.Same(configuration, propertyGrid.SelectedObject);
			Assert.Null(AWPIConfigurationControlsDiscovery.CreateControl(factories, new UnhandledConfiguration()));
		}

		[Fact]
		public void DiscoveryOfAMissingFolderGivesNull()
		{
			Assert.Null(AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(Path.Combine(awpiDirectory, "Missing")));
		}

		[Fact]
		public void DiscoveryRefusesAMarkedAssemblyNotSignedWithTheProjectsKey()
		{
			AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(awpiDirectory);

			// The refusal is seen only through the trace, which must contain this assembly's full
			// name.
			Assert.Contains(GetType().Assembly.FullName, trace.ToString());
		}
	}
}
