/*
 * Settings contract for database access: credentials, host, port, connection-pool sizes, timeouts,
 * charset and a few related options, all readable and writable.
 */
namespace RaldaNo.EvtaRia.Core
{
    public interface IDBSettings
    {
        string DatabaseUser { get; set; }

        string DatabasePassword { get; set; }

        string DatabaseProvider { get; set; }

        string DatabaseHost { get; set; }

        string DatabaseID { get; set; }

        string DatabaseName { get; set; }

        /// <summary>
        /// Nullable, so an unset port can be told apart from zero.
        /// </summary>
        int? DatabasePort { get; set; }

        string DBRole { get; set; }

        bool Pooling { get; set; }

        /// <summary>
        /// These pool sizes carry no defaults or range checks in this contract.
        /// </summary>
        int MinPoolSize { get; set; }

        int MaxPoolSize { get; set; }

        int IncrPoolSize { get; set; }

        int DecrPoolSize { get; set; }

        int CommandTimeout { get; set; }

        int ConnectionLifetime { get; set; }

        int ConnectionTimeout { get; set; }

        string Charset { get; set; }

        string HandledExceptions { get; set; }

        bool AllowToSendMaintenanceNotificationMessage { get; set; }
    }
}
