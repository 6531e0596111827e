using System.Net;
using MySqlConnector;
using Brimelio.Manager.Server.TC;

namespace Brimelio.Manager.Server.Data
{
    /// <summary>
    /// Static access to ws_client: one row per client that connects through the WebSocket relay,
    /// holding the relay endpoint, the client's public and private addresses, its WS agent version
    /// and registration code. The client lists join it on `id`.
    /// </summary>
    public class DAOWsClient
    {
        public const string TABLE_NAME = "ws_client";

        public static bool Init()
        {
            if (DBConnection.Instance.TableExists(TABLE_NAME, "BrimelioMgr"))
            {
                DBConnection.Instance.VerifyTableEngine(TABLE_NAME, "InnoDB", "BrimelioMgr");
            }
            else
            {
                DBConnection.Instance.ExecSQL(@"
CREATE TABLE IF NOT EXISTS `ws_client` (
	`id` VARCHAR(32) NOT NULL,
	`wsrelay_ip` VARCHAR(64) NOT NULL DEFAULT '',
	`wsrelay_port` INT NOT NULL DEFAULT 0,
	`vncrelay_port` INT NOT NULL DEFAULT 0,
	`public_ip` VARCHAR(64) NOT NULL DEFAULT '',
	`private_ip` VARCHAR(64) NOT NULL DEFAULT '',
	`version` VARCHAR(32) NOT NULL DEFAULT '',
	`reg_code` VARCHAR(64) NOT NULL DEFAULT '',
	PRIMARY KEY (`id`)
) ENGINE = InnoDB DEFAULT CHARSET = latin1;
");
            }

            return true;
        }

        /// <summary>
        /// Writes the relay data of a connection; a row for the same id is replaced.
        /// </summary>
        public static void InsertOrUpdate(ConnectionInfo connInfo)
        {
            if (DBConnection.Instance.Connected && connInfo != null)
            {
                DBConnection.Instance.ExecuteCommand(@"
REPLACE INTO ws_client (`id`, `wsrelay_ip`, `wsrelay_port`, `vncrelay_port`, `public_ip`, `private_ip`, `version`, `reg_code`)
VALUES (@id, @wsrelay_ip, @wsrelay_port, @vncrelay_port, @public_ip, @private_ip, @version, @reg_code)",
                    new MySqlParameter("@id", connInfo.Id),
                    new MySqlParameter("@wsrelay_ip", connInfo.IpAddress?.ToString() ?? ""),
                    new MySqlParameter("@wsrelay_port", connInfo.HttpWsPort),
                    new MySqlParameter("@vncrelay_port", connInfo.VncWsPort),
                    new MySqlParameter("@public_ip", connInfo.PublicEndPoint?.Address.ToString() ?? ""),
                    new MySqlParameter("@private_ip", connInfo.PrivateIp?.ToString() ?? ""),
                    new MySqlParameter("@version", connInfo.AgentVersion?.ToString() ?? ""),
                    new MySqlParameter("@reg_code", connInfo.RegistrationCode ?? ""));
            }
        }

        public static void Delete(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                DBConnection.Instance.ExecuteCommand("DELETE FROM ws_client WHERE `id` = @id", new MySqlParameter("@id", id));
            }
        }

        /// <summary>
        /// The client's private address as last recorded; null when there is none or it doesn't
        /// parse.
        /// </summary>
        public static IPAddress GetPrivateIP(string id)
        {
            if (DBConnection.Instance.Connected)
            {
                var value = DBConnection.Instance.ExecuteScalar("SELECT `private_ip` FROM ws_client WHERE `id` = @id", new MySqlParameter("@id", id)) as string;
                if (IPAddress.TryParse(value ?? "", out var address))
                    return address;
            }
            return null;
        }
    }
}
