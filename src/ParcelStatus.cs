namespace Assembly_CSharp
{
    /// <summary>
    /// The values of M360Parcel.status (1 is a parcel in preparation).
    /// </summary>
    public enum ParcelStatus
    {
        DEVICE_DELIVERED = 2
    }
}
