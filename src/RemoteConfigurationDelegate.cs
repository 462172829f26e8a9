/// <summary>
/// Callback for when remote configuration completes.
/// </summary>
public interface RemoteConfigurationDelegate 
{
	void OnRemoteConfigurationComplete();
}
