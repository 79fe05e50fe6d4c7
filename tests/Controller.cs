using System;

namespace Tests
{
    /// <summary>
    /// The port of the controller stand-in, which run-tests.sh starts (stubs/start-controller.sh)
    /// and names in NS5000_PORT.
    /// </summary>
    public static class Controller
    {
        public static string Port
        {
            get
            {
                string port = Environment.GetEnvironmentVariable("NS5000_PORT");
                if (string.IsNullOrEmpty(port)) throw new InvalidOperationException("NS5000_PORT is not set: start stubs/start-controller.sh");
                return port;
            }
        }
    }
}
