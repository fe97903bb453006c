namespace SetVistaPermissions
{
    public static class Program
    {
        /// <summary>
        /// Runs automation mode with the arguments joined by a space; exits 0 on success, 1 otherwise.
        /// </summary>
        public static int Main(string[] args)
        {
            AutomateApp app = new AutomateApp();
            bool success = app.Initialize(string.Join(" ", args)) && app.Execute();
            return success ? 0 : 1;
        }
    }
}
