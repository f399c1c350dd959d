/// <summary>
/// State of a store payment that finishes after the purchase call has returned (a Facebook payment
/// the backend reports on later): still pending, completed, or failed. RealtimeUpdateData casts the
/// backend's number to it, so the members keep this order.
/// </summary>
public enum RealtimeUpdateStatus
{
    PENDING,
    COMPLETED,
    FAILED
}
