/*
 * Abstract plug-in contract: each subclass builds a Windows Forms control for a given
 * configuration object, creates a new configuration object, and reports the configuration type it
 * serves and a display name.
 */
using System;
using System.Windows.Forms;
using SelvoVan.AWPIConfiguration.AWPIBaseConfiguration;

namespace SelvoVan.AWPIConfiguration.AWPIConfigurationControls
{
	public abstract class AWPIConfigurationControlObjectFactory
	{
		protected AWPIConfigurationControlObjectFactory()
		{
		}

		public abstract Control CreateObject(AWPIBaseConfiguration.AWPIBaseConfiguration awpiBaseConfiguration);

		public abstract AWPIBaseConfiguration.AWPIBaseConfiguration CreateConfigurationObject();

        public abstract Type ConfigurationType { get; }

		public abstract string DisplayName { get; }
	}
}
