/// <summary>
/// Remote-operation delegate for subscription results; a failure reports whether the user
/// cancelled.
/// </summary>
public interface SubscribeDelegate : RemoteOperationDelegate 
{
    void OnSubscribeCompleted();
    void OnSubscribeFailed( bool userCancel );
}
