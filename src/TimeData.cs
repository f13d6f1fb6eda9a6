/*
 * Records a subscription end time together with the device clock's offset, marked as written by
 * the loader.
 */
using System;
using SharpAdbClient;
using Assembly_CSharp;

[Serializable]
public class TimeData {
    public DateTime subscriptionEndTime;
    public double numberOfSecondsFromDeviceTimeToRealTime;
    public bool writtenByLoader = true;

    public TimeData(M360Device device, DateTime subscriptionEndTime) {
        this.subscriptionEndTime = subscriptionEndTime;
        // A year before 2000 is treated as an unset device clock. The stored offset is then the
        // device's epoch seconds minus the current local epoch seconds, which is negative. A
        // plausible clock is stored as zero.
        if (device.deviceDateTime.Year < 2000) {
            this.numberOfSecondsFromDeviceTimeToRealTime = DateTimeHelper.ToUnixEpoch(device.deviceDateTime) - DateTimeHelper.ToUnixEpoch(DateTime.Now);
        } else {
            this.numberOfSecondsFromDeviceTimeToRealTime = 0.0;
        }
    }
}
