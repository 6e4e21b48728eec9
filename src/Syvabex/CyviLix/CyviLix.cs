namespace Syvabex.CyviLix {
    public static class CyviLix {
        /// <summary>
        /// Process-wide setting read by GarreTec to decide whether progress lines are printed.
        /// </summary>
        public static Verbosity Verbosity = Verbosity.Normal;
    }
}
