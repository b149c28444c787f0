using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Taltatia.RemoteAccess.App.Communication;
using Taltatia.RemoteAccess.App.Options;
using Taltatia.RemoteAccess.App.Resources;
using Taltatia.RemoteAccess.App.Services.Dialogs;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils;
using Taltatia.RemoteAccess.App.Utils.Options;
using Taltatia.RemoteAccess.App.ViewModels;
using ISTaltatia.Loader.CommunicationCore.LoaderCore;
using Serilog;
using System.Security.Principal;
using Microsoft.Win32;
using System.Runtime.Versioning;
using System.Net.NetworkInformation;

namespace Taltatia.RemoteAccess.App.Services
{
    [SupportedOSPlatform("windows6.1")]
    internal class SVClientService : IClientService, IDisposable
	{
		readonly  ApplicationInfoStore applicationInfoStore;
		readonly IWritableOptions<KraOptions> options;
		readonly IMessageService messageService;
		readonly INetworkService networkService;
		readonly ILogger log;

		public SVClientService(ApplicationInfoStore applicationInfoStore, IWritableOptions<KraOptions> options, IMessageService messageService, INetworkService networkService, ILogger log)
		{
			this.applicationInfoStore = applicationInfoStore;
			this.options = options;
			this.messageService = messageService;
			this.networkService = networkService;
			this.log = log;
			// Static SystemEvents holds a reference to this instance until Dispose unsubscribes.
			SystemEvents.PowerModeChanged += OnPowerModeChanged;
		}

		void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
		{
			// Only Suspend drops the connection. Dropping svc to null makes the next TryLogIn or
			// Communicate reconnect through CreateConnection.
			if (e.Mode != PowerModes.Suspend) return;
			svc?.Dispose();
			svc = null;
			log.Debug("System is going to be suspended. Disposing SuperVisionConnection");

		}

		TaltatiaSuperVisionConnection svc;
		readonly object connectLock = new();
		TaltatiaSuperVisionConnection CreateConnection()
		{
			lock (connectLock)
			{
				// A connection opened by another caller while this one waited on the lock is
				// reused, so only one connection is created.
				if (svc is not null)
					return svc;

				log.Debug("Creating connection to supervision server");
				var servers = GetServersFromSettings();
				// The index is used directly into the list, so it must be between 0 and Count - 1.
				// An empty server list fails here.
				int preferedServerIndex = networkService.TestServers(servers);
				ServerAddress preferedServer = servers[preferedServerIndex];
                //prefered server will be tested first
                servers[preferedServerIndex] = servers[0];
                servers[0] = preferedServer;

				var connection = new TaltatiaSuperVisionConnection(servers);
                log.Debug($"Created connection to supervision server, prefered server {preferedServer.Host}:{preferedServer.Port}");
				try
				{
					log.Debug("Connecting to supervision server");
					if (connection.TryConnect())
					{
						log.Debug($"Connected to supervision server {connection.ServerAddress.Host}:{connection.ServerAddress.Port}");
						return connection;
					}
				}
				catch (Exception ex)
				{
					throw new Exception("Failed to connect to supervision server", ex);
				}
				// Reached when TryConnect returns false without throwing. Callers receive an
				// exception either way, never null.
				throw new Exception("Failed to connect to supervision server");
			}
		}

		public async Task<bool> TryLogIn(vmLogin login)
		{
			if (login.Username.HasErrors)
			{
				await messageService.OpenAsync(login.Username.Errors.First()!, MessageType.ERROR);
				return false;
			}
			if (login.Password.HasErrors)
			{
				await messageService.OpenAsync(login.Password.Errors.First()!, MessageType.ERROR);
				return false;
			}

			try
			{
				if (svc is null)
					svc = CreateConnection();
			}
			catch (Exception ex)
			{
				svc?.Dispose();
				await messageService.OpenAsync(Localization.error_login, MessageType.ERROR, ex);
				return false;
			}

			WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
			string UserName = currentUser.Name;
			TaltatiaCrypt.GetIdentityInfo(currentUser, out string dtsql, out string pwd);
			var securityIdentifier = GetSecurityIdentifier(dtsql, pwd);
			KswUserRequest request = new()
			{
				id_kswxxx = applicationInfoStore.Integrated ? "" : applicationInfoStore.Username,
				reg_cislo = -1,
				poradi_vyd = -1,
				id_poradi = -1,
				zkr_nazev_lic = "*",
				server_id = "*",
				app_guid = "*",
				uziv_domeny = UserName.TextAfterText("\\"),
				domena = UserName.TextBeforeText("\\"),
				sid_uzivatele = securityIdentifier?.ToString() ?? "",
				host_name = Environment.MachineName,
				uziv_heslo = applicationInfoStore.Integrated ? "" : applicationInfoStore.Password?.ConvertToString()
			};

			KswUserInfo? userInfo = null;
			try
			{
				userInfo = await Task.Run(() => svc.TestKswSid(request));
				applicationInfoStore.Name = userInfo.nazev;
				applicationInfoStore.KSWID = userInfo.id_kswxxx;
			}
			catch (Exception ex)
			{
				svc?.Dispose();
				svc = null;

				log.Error(ex, "Failed to log in");
				await messageService.OpenAsync(Localization.error_login, MessageType.ERROR, ex);
				return false;
			}
			// A reply counts as a login only if it is non-null, has an id and is marked valid. The
			// server's message, or else the name, is shown as the reason.
			if (userInfo is null ||
				String.IsNullOrEmpty(userInfo.id_kswxxx) ||
				!userInfo.platnost)
			{
				Exception ex = new Exception(userInfo?.zprava ?? userInfo?.nazev ?? "No additional information");

				log.Error(ex, "Failed to log in. KswUserInfo invalid");
				await messageService.OpenAsync(Localization.error_login, MessageType.ERROR, ex);
				return false;
			}
			else
				return true;
		}

		public async Task<SuperVisionCommData> Communicate(SuperVisionCommData requestData)
		{
			SuperVisionCommData response;
			try
			{
				if (svc is null)
					svc = CreateConnection();
				response = await Task.Run(() => svc.OpenConnectionAndCommunicate(requestData));
			}
			catch (ApplicationException)
			{
				svc?.Dispose();
				svc = null;
				// A lost link waits until the internet answers again; a wait the user cancels ends
				// the calling job with TaskCanceledException.
				await networkService.CheckInternetConnection(true);
				throw;
			}
			if (response is null)
				throw new Exception($"Internal error: {nameof(TaltatiaSuperVisionConnection)}.{nameof(TaltatiaSuperVisionConnection.OpenConnectionAndCommunicate)} retured null");

			// A server-side exception carried in the reply is surfaced as a thrown exception, so
			// callers only ever receive successful responses.
			if (response.MsgException is not null)
				throw new Exception(response.MsgException.ToString());

			return response;
		}


		List<ServerAddress> GetServersFromSettings()
		{
			var servers = options.Value.SuperVisionServers.Select(sa => new ServerAddress { Host = sa.Host, Port = sa.Port });
			return servers.ToList();
		}


		static SecurityIdentifier? GetSecurityIdentifier(string startDTSql, string pwd)
		{
			// An empty or null second value yields no identifier, and the request then carries an
			// empty sid_uzivatele.
			if (String.IsNullOrEmpty(pwd))
			{
				return null;
			}
			else
			{
				byte[] encryptData = Convert.FromBase64String(pwd);
				byte[] Key = new byte[8];
				// The key is the UTF-8 bytes of the first argument, zero-padded to 8 bytes for
				// DES. CopyTo throws if those bytes exceed 8, so that argument must encode to at
				// most 8 bytes.
				Encoding.UTF8.GetBytes(startDTSql).CopyTo(Key, 0);
				System.Security.Cryptography.DES Crypt = System.Security.Cryptography.DES.Create();
				// The decrypted bytes are read as a binary security identifier starting at offset
				// 0, so the plaintext must be a complete SID in binary form.
				return new SecurityIdentifier(Crypt.CreateDecryptor(Key, Encoding.ASCII.GetBytes("%1Az=-@q")).TransformFinalBlock(encryptData, 0, encryptData.Length), 0);
			}
		}

		public void Dispose()
		{
			SystemEvents.PowerModeChanged -= OnPowerModeChanged;
			svc?.Dispose();
		}
	}
}
