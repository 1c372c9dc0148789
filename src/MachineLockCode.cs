using System;
using System.Linq;
using System.Text;
using SentinelRMSCore;
using SentinelRMSCore.Structs;

/*******************************************
 
 This program demonstrates the process of getting lock code from client machine when network locking is used.
 
 *******************************************/

/*sample application for sentinel LDK License manager API - demonstrating machine locking*/

public partial class MachineLockCode
{
    
    /// <summary>
    /// Both selectors start at the same value; lock_selector_out is not read in the code shown
    /// here.
    /// </summary>
    uint lock_selector_in = 30, lock_selector_out = 30;
    VLSmachineID machineId_new = new VLSmachineID();
    StringBuilder lockCode = new StringBuilder(50);
    
    RMSDKCore Obj_RMSDKCore = new RMSDKCore();

    
    uint status;

    public MachineLockCode ( )
    {
        
    }

    /// <summary>
    /// The selector text is read as hexadecimal, so "1F" becomes 31. An empty string returns ""
    /// without calling the SDK, and text that is not hex throws FormatException.
    /// </summary>
    public string getLockCode(string lock_selector)
    {
            if (lock_selector.Length == 0) {
                return "";
            } else
            {
                // The value goes through int and string before uint.Parse, so a negative hex value
                // parses as an int but then throws in uint.Parse.
                return getLockCode(uint.Parse(Convert.ToString(Convert.ToInt32(lock_selector, 16))));
            }
    }
}
