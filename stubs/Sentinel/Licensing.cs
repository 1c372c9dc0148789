// Stand-in for the Sentinel licensing API (com.sntl.licensing), which can't be had here.
// install is the licence store taking a permission ticket: there is none here, so it always refuses.
using System;
using System.Collections.Generic;

namespace com.sntl.licensing
{
    public class Attribute
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void set(string name, string value) { values[name] = value; }
    }

    public class ApplicationContext
    {
        public ApplicationContext(Attribute attr) { }

        public string install(string licenseDefinition, Attribute attr)
        {
            throw new LicensingException(STATUS_REFUSED, "install refused: no licence store on this machine");
        }

        const int STATUS_REFUSED = 1;
    }

    public class LicensingException : Exception
    {
        readonly int statusCode;

        public LicensingException(int statusCode, string message) : base(message)
        {
            this.statusCode = statusCode;
        }

        public int getStatusCode() { return statusCode; }
    }

    public static class LicensingAPI
    {
        public static void cleanup() { }
    }
}
