using System;
using System.Linq;
using System.IO;
using SentinelRMSCore;

/*******************************************

The 'API_RevokeByPermissionTicket' API is used to revoke a given feature/license as specified in the permission ticket.
Specified feature/license will be revoked only if acknowledgement is received from License server and also if License server has implemented Revocation feature

Sentinel LDK Run-time License Administration API Reference Guide contains the detailed description of the APIs present in sentinel ACC Common Library.
******************************************
*/

/*sample application for sentinel LDK License manager API - demonstrating Revokation before expiration*/

public class RevokeByPermissionTicket
{
    String permissionfilename = "permission_tkt";
    int length_of_permission_ticket = 1024;
    byte[] revocation_ticket;
    byte[] permission_ticket = new byte[1024];

    uint status;
    public string Server_Name;

    /*
    * This function is used to revoke a given feature/license as specified in the permission ticket. 
    * Specified feature/license will be revoked only if acknowledgement is received from License server
    * and also if License server supports Revocation feature
    */
    public byte[] revoke(byte[]  permission_t)
    {
        // A fresh SDK object is created for each call, so initialize, contact server and cleanup
        // all run within this single call.
        RMSDKCore Obj_RMSDKCore = new RMSDKCore();
        permission_ticket = permission_t;
        try {
            status = Obj_RMSDKCore.VLSinitialize();
           
            // The server must be set before the revoke call, because the permission ticket is sent
            // to whichever server is current. A null Server_Name is passed through as it stands.
            status = Obj_RMSDKCore.VLSsetContactServer(Server_Name);

            // The SDK fills revocation_ticket by reference; until then it holds the one-byte array
            // from the constructor. The status values are overwritten and never checked.
            status = Obj_RMSDKCore.VLSrevokeByPermissionTicket(null, null, permission_t, (uint) (permission_t.Length), ref revocation_ticket);

	
            // The ticket is written to "revocation_tkt" in the working directory, replacing any
            // earlier file.
            using (BinaryWriter writer = new BinaryWriter(File.Open("revocation_tkt", FileMode.Create))) {
                foreach (byte val in revocation_ticket) {
                        writer.Write(val);
                    }
                writer.Close();
            }
            // Cleanup sits inside the try, so it is skipped when any earlier step throws.
            status = Obj_RMSDKCore.VLScleanup();
        } catch (RMSException.RMSLicenseCoreException ae) {
             System.Console.Out.WriteLine( "API call fail with message:" + ae.getErrorMessage());
            System.Console.Out.WriteLine("API call fail with error-code:" + ae.getErrorCode());
        } catch (Exception e) {
            System.Console.Out.WriteLine(e.Message);
        }
        // Errors are only printed, so the caller gets whatever revocation_ticket held when the
        // exception was thrown.
        return revocation_ticket;
    }

    public byte[] getPermission_ticket()
    {
        return permission_ticket;
    }

    public byte[] getRevocation_ticket()
    {
        return revocation_ticket;
    }
    
    public RevokeByPermissionTicket()
    {
        revocation_ticket = new byte[1];
    }


}
