/// <summary>
/// Metric ids of the metrics SDK, one enum per value kind (MetricsManagerScript.Trigger). The
/// numbers are the ids sent to the server and listed in its client config, so they are unique
/// across the four enums and must stay stable.
/// </summary>
public static class Metrics
{
	public enum Event
	{
		ApplicationStart = 1, ApplicationStop = 2, MM_DISPLAY_MARKET = 3
	}

	public enum Integer
	{
	}

	public enum Float
	{
	}

	public enum String
	{
		Page = 4, MENU_BUTTON_SELECT = 5, MM_INTERFACE_BUTTON_CALL = 6, MM_MARKET_BUTTON_CALL = 7
	}
}
