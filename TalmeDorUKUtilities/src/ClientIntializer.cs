using System;

namespace TalmeDor.UK.Utilities
{
    /// <summary>
    /// Hooks through which a client app extends the shared app: the types it registers here are
    /// created by the shared layers when set, and skipped when left null.
    /// </summary>
    public static class ClientIntializer
    {
        /// <summary>
        /// Type implementing IDatabaseInitializer that creates and clears the client's own tables.
        /// </summary>
        public static Type DatabaseInitializer { get; set; }

        /// <summary>
        /// Type implementing ISyncManager that syncs the client's own data.
        /// </summary>
        public static Type ClientSyncManager { get; set; }

        /// <summary>
        /// Type implementing IDashboardViewManager that renders the client's own dashboard views.
        /// </summary>
        public static Type DashboardViewManager { get; set; }

        /// <summary>
        /// Namespace of the client's pages.
        /// </summary>
        public static string ClientNamespace { get; set; }

        /// <summary>
        /// Assembly name of the client's pages.
        /// </summary>
        public static string ClientAssemblyName { get; set; }
    }
}
