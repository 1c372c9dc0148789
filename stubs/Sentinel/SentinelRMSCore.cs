// Stand-in for the Sentinel RMS SDK (SentinelRMSCore), which can't be had here.
// The machine ID and the lock code are computed for real on this machine; the licence manager's
// revocation is a licence server's work, so it always refuses.
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using SentinelRMSCore.Structs;

namespace SentinelRMSCore.Structs
{
    public struct VLSmachineID
    {
        public string host_name;
        public string ip_addr;
        public string ethernet;
    }
}

namespace SentinelRMSCore
{
    public class RMSDKCore
    {
        public const uint VLS_LOCK_IP_ADDR = 0x2, VLS_LOCK_HOSTNAME = 0x8, VLS_LOCK_ETHERNET = 0x10;

        public uint VLSinitialize() { return 0; }

        public uint VLSsetContactServer(string server) { return 0; }

        public uint VLScleanup() { return 0; }

        /// <summary>
        /// Reads the criteria that lock_selector_in asks for and can be read here; lock_selector_out
        /// gets the bits of those actually read.
        /// </summary>
        public uint VLSgetMachineID(uint lock_selector_in, ref VLSmachineID machineID, ref uint lock_selector_out)
        {
            machineID = new VLSmachineID();
            lock_selector_out = 0;
            var up = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback).ToList();
            if ((lock_selector_in & VLS_LOCK_HOSTNAME) != 0)
            {
                machineID.host_name = Dns.GetHostName();
                lock_selector_out |= VLS_LOCK_HOSTNAME;
            }
            if ((lock_selector_in & VLS_LOCK_IP_ADDR) != 0)
            {
                var ip = up.SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (ip != null) { machineID.ip_addr = ip.ToString(); lock_selector_out |= VLS_LOCK_IP_ADDR; }
            }
            if ((lock_selector_in & VLS_LOCK_ETHERNET) != 0)
            {
                var mac = up.Select(n => n.GetPhysicalAddress().ToString()).FirstOrDefault(m => m.Length > 0 && m.Trim('0').Length > 0);
                if (mac != null) { machineID.ethernet = mac; lock_selector_out |= VLS_LOCK_ETHERNET; }
            }
            return 0;
        }

        /// <summary>
        /// The lock code: the selector in hex, then a digest of the selector and the values read.
        /// </summary>
        public uint VLSmachineIDtoLockCode(ref VLSmachineID machineID, uint lock_selector, StringBuilder lockCode)
        {
            string text = lock_selector.ToString("X") + "|" + machineID.host_name + "|" + machineID.ip_addr + "|" + machineID.ethernet;
            using (var sha = SHA256.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                lockCode.Append(lock_selector.ToString("X")).Append('-').Append(BitConverter.ToString(digest, 0, 8).Replace("-", ""));
            }
            return 0;
        }

        /// <summary>
        /// The licence manager revoking a licence: there is none here, so it always refuses.
        /// </summary>
        public uint VLSrevokeByPermissionTicket(string license_string, string feature_version, byte[] permission_ticket, uint permission_ticket_length, ref byte[] revocation_ticket)
        {
            throw new RMSException.RMSLicenseCoreException(ERROR_REFUSED, "revocation refused: no licence manager on this machine");
        }

        const uint ERROR_REFUSED = 1;
    }

    public class RMSException
    {
        public class RMSLicenseCoreException : Exception
        {
            readonly uint errorCode;

            public RMSLicenseCoreException(uint errorCode, string message) : base(message)
            {
                this.errorCode = errorCode;
            }

            public string getErrorMessage() { return Message; }

            public uint getErrorCode() { return errorCode; }
        }
    }
}
