/// <summary>
/// Marks an object that started a remote operation (subscribe, restore, receipt check).
/// SubscriptionManager keeps it and calls back through the matching sub-interface.
/// </summary>
public interface RemoteOperationDelegate
{
}
