/// <summary>
/// Remote-operation delegate that is notified when a receipt check completes.
/// </summary>
public interface ReceiptCheckDelegate : RemoteOperationDelegate 
{
	void OnReceiptCheckCompleted();
}
