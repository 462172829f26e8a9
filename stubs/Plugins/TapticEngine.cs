// Stand-in for the TapticEngine native haptics plugin (no haptics here): does nothing.
public static class TapticEngine
{
	public static void TriggerSuccess() { }
}
