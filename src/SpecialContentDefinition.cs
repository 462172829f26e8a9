/// <summary>
/// Pairs a special content item's name with its title.
/// </summary>
public struct SpecialContentDefinition
{
	public string name;
	public string title;
}
