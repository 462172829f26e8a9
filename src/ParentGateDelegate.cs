/// <summary>
/// Notified when a parent gate is passed; also supplies a readable name.
/// </summary>
public interface ParentGateDelegate {
	void OnParentGateSuccess();
	string GetReadableName();
}
