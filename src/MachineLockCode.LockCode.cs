using SentinelRMSCore;

/* the other half of MachineLockCode: reads this machine's ID through the RMS SDK and turns it into a lock code */

public partial class MachineLockCode
{
    /// <summary>
    /// Lock code for the default selector lock_selector_in.
    /// </summary>
    public string getLockCode()
    {
        return getLockCode(lock_selector_in);
    }

    /// <summary>
    /// Reads the machine ID for the criteria in lock_selector; lock_selector_out gets the criteria
    /// actually read. The lock code is computed from that ID and the selector asked for.
    /// </summary>
    public string getLockCode(uint lock_selector)
    {
        status = Obj_RMSDKCore.VLSinitialize();
        status = Obj_RMSDKCore.VLSgetMachineID(lock_selector, ref machineId_new, ref lock_selector_out);
        lockCode.Clear();
        status = Obj_RMSDKCore.VLSmachineIDtoLockCode(ref machineId_new, lock_selector, lockCode);
        Obj_RMSDKCore.VLScleanup();
        return lockCode.ToString();
    }
}
