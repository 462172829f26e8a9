/// <summary>
/// Callback for an email popup to report that an email was collected.
/// </summary>
public interface EmailPopupDelegate {
    void OnEmailCollected();
}
