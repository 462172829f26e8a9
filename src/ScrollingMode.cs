/// <summary>
/// Scrolling modes: standard, looping or endless.
/// </summary>
public enum ScrollingMode { Standard, Looping, Endless }
