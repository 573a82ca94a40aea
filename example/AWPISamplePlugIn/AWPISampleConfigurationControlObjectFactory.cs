/*
 * Provides a sample plug-in: a configuration with a server name and a port, and a factory for it.
 * The factory creates that configuration and shows any configuration it is given in a property
 * grid that fills its parent.
 */
using System;
using System.Windows.Forms;
using SelvoVan.AWPIConfiguration.AWPIBaseConfiguration;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;

[assembly: AWPIConfigurationControlObjectFactory]

namespace SelvoVan.AWPIConfiguration.AWPISamplePlugIn
{
	public class AWPISampleConfiguration : AWPIBaseConfiguration.AWPIBaseConfiguration
	{
		/// <summary>
		/// These defaults give a new configuration usable values before the user changes them in
		/// the grid.
		/// </summary>
		public string ServerName { get; set; } = "localhost";

		public int Port { get; set; } = 8080;
	}

	[AWPIConfigurationControlObjectFactory]
	public class AWPISampleConfigurationControlObjectFactory : AWPIConfigurationControlObjectFactory
	{
		public override Control CreateObject(AWPIBaseConfiguration.AWPIBaseConfiguration awpiBaseConfiguration)
		{
			// The grid changes the given object itself; the type of that object is not checked
			// here.
			return new PropertyGrid { SelectedObject = awpiBaseConfiguration, Dock = DockStyle.Fill };
		}

		public override AWPIBaseConfiguration.AWPIBaseConfiguration CreateConfigurationObject()
		{
			return new AWPISampleConfiguration();
		}

		/// <summary>
		/// This must name the type that CreateConfigurationObject returns, because the tests show
		/// CreateControl choosing a factory by the configuration's type.
		/// </summary>
		public override Type ConfigurationType
		{
			get { return typeof(AWPISampleConfiguration); }
		}

		public override string DisplayName
		{
			get { return "AWPI sample server"; }
		}
	}
}
