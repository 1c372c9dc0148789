// Stand-in for the Sentinel licensing API (com.sntl.licensing), which can't be had here.
// install is the licence store taking a permission ticket: there is none here, so it always refuses.
using System;

namespace com.sntl.licensing
{
    public class Attribute
    {
        public void set(string name, string value) { }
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
