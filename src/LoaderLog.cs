namespace Assembly_CSharp
{
    /// <summary>
    /// What one update of a headset changed.
    /// </summary>
    public class LoaderLog
    {
        public M360Device device;
        public string new_version;

        public LoaderLog(M360Device device)
        {
            this.device = device;
        }
    }
}
