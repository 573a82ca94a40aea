/*
 * Builds a window of configuration editors. It finds control factories in a folder and gives each
 * one a tab. Each tab holds the control made for a new configuration object from that factory, and
 * the program runs until the window closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using SelvoVan.AWPIConfiguration.AWPIConfigurationControls;

namespace SelvoVan.AWPIConfiguration.AWPISampleHost
{
	public static class Program
	{
		// Shows one tab per control factory found in the folder given, else in this program's own folder.
		[STAThread]
		public static int Main(string[] args)
		{
			// Writes trace output to the console, where messages written through Trace during
			// discovery can be seen.
			Trace.Listeners.Add(new ConsoleTraceListener());
			string awpiDirectory = args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory;
			List<AWPIConfigurationControlObjectFactory> factories = AWPIConfigurationControlsDiscovery.GetAWPIConfigurationControlObjectFactories(awpiDirectory);
			if (factories == null)
			{
				// A null list, which the tests show for a missing folder, ends the program with
				// exit code 1 before any window is made.
				return 1;
			}

			var tabControl = new TabControl { Dock = DockStyle.Fill };
			foreach (AWPIConfigurationControlObjectFactory factory in factories)
			{
				var tabPage = new TabPage(factory.DisplayName);
				// CreateControl looks through the whole list for the factory that handles the
				// configuration's type.
				tabPage.Controls.Add(AWPIConfigurationControlsDiscovery.CreateControl(factories, factory.CreateConfigurationObject()));
				tabControl.TabPages.Add(tabPage);
			}

			var form = new Form { Text = "AWPI configuration controls" };
			form.Controls.Add(tabControl);
			Application.Run(form);
			return 0;
		}
	}
}
