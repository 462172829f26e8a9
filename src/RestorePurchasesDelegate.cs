/// <summary>
/// Remote-operation delegate told whether a purchase restore completed or failed.
/// </summary>
public interface RestorePurchasesDelegate : RemoteOperationDelegate 
{
    void OnRestorePurchasesCompleted();
    void OnRestorePurchasesFailed();
}
