namespace SelvoVan.AWPIConfiguration.AWPIBaseConfiguration
{
	/// <summary>
	/// The base of each plug-in's configuration object.
	/// </summary>
	public abstract class AWPIBaseConfiguration
	{
	}
}
