/// <summary>
/// Implemented by objects that respond to the Android hardware back button.
/// </summary>
public interface IAndroidHardwareBackButtonHandler
{
	void AndroidHardwareBackButtonBehaviour();
}
