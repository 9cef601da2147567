/*
 * Counts warnings per player in a dictionary keyed by XUID and kicks the player by server command
 * once the count reaches max_warnings. OnServerLoad reads that maximum from the [ADMIN] config
 * section, defaulting to 3. OnSay picks out !warn/!warnid, !rmwarn/!rmwarnid and !status, finds
 * the target by partial name through getClientByName or by client number through GetClient, and
 * hides these lines from chat. AddWarning and the status thread share the dictionary under a lock
 * on the instance.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using Addon;

namespace MW3_Warn
{
	public class melbevo_warnPlugin : CPlugin
	{
		/// <summary>
		/// Compared for equality after each increment, so with 3 the third warning kicks; a value
		/// below 1 is never reached, so no one is kicked.
		/// </summary>
		private int max_warnings;

		public override void OnServerLoad()
        {
			this.ServerPrint("\n Warn Plugin loaded \n Author: torveTra \n Thanks to Helper One, Helper Two, Helper Three\n");
            // A non-numeric setting makes Convert.ToInt32 throw here, which leaves max_warnings at
            // 0.
            this.max_warnings = Convert.ToInt32(this.GetServerCFG("ADMIN", "max_warnings", "3"));
        }

		public override ChatType OnSay(string Message, ServerClient Client)
		{
			// StartsWith accepts any word that begins with the prefix, so "!warnid" also enters
			// here. Arguments come from splitting on single spaces.
			if (Message.StartsWith("!warn"))
			{
				string[] parameters = Message.Split(new char[] { ' ' });

				// This must be tested before the name path, because "!warnid" also starts with
				// "!warn".
				if (Message.StartsWith("!warnid"))
				{	
					if (parameters.Length < 2 || !isNum(parameters[1]))
					{
						this.TellClient(Client.ClientNum, "PM: Invalid parameter. Usage: !warnid clientID <optional>reason", true);
						return ChatType.CHAT_HIDE;
					}
					string reason = "";
					// Each word after the target keeps a trailing space, so "spam" becomes "spam
					// ". With no words the reason stays empty, and AddWarning prints it as a
					// custom reason: "Warning (^11^7): " with nothing after it.
					for (int i = 2; i < parameters.Length; i++)
					{
						reason += parameters[i] + " ";
					}
					if (this.GetClient(Convert.ToInt32(parameters[1])).XUID != "")
						AddWarning(this.GetClient(Convert.ToInt32(parameters[1])), reason);
					else 
						this.TellClient(Client.ClientNum, "Player not available", false);
					return ChatType.CHAT_HIDE;
				}

				if (parameters.Length < 2)
				{
					this.TellClient(Client.ClientNum, "PM: Invalid parameter. Usage: !warn clientname <optional>reason", true);
					return ChatType.CHAT_HIDE;
				}
				// getClientByName has already told the admin when no name, or several, matched, so
				// a null needs no message here.
				ServerClient victim = getClientByName(parameters[1], Client);
				if (victim != null)
				{
					if (parameters.Length >= 3)
					{
						string reason = "";
						for (int i = 2; i < parameters.Length; i++)
						{
							reason += parameters[i] + " ";
						}
						AddWarning(victim, reason);
					}
					else 
						if (parameters.Length == 2) 
							AddWarning(victim);
				}
				return ChatType.CHAT_HIDE;
			}

			if (Message.StartsWith("!rmwarn"))
			{
				string[] parameters = Message.Split(new char[] { ' ' });

				if (Message.StartsWith("!rmwarnid"))
				{	
					if (parameters.Length != 1 && isNum(parameters[1]))
					{	
						ServerClient victim = this.GetClient(Convert.ToInt32(parameters[1]));

						if (victim.XUID != "")
						{
							if (warnings.ContainsKey(victim.XUID))
							{
								// The count is reset to 0, not removed. A player with no entry is
								// skipped without any reply to the admin.
								warnings[victim.XUID] = 0;
								this.TellClient(victim.ClientNum, "Warnings cleared", false);
							}
						} 
						else
							this.TellClient(Client.ClientNum, "Player not available", false);
					}
					else
						this.TellClient(Client.ClientNum, "PM: Invalid parameter. Usage: !rmwarnid clientID", true);
					return ChatType.CHAT_HIDE;
				}

				if (parameters.Length == 1)
				{
					this.TellClient(Client.ClientNum, "PM: Invalid parameter. Usage: !rmwarn clientname", true);
					return ChatType.CHAT_HIDE;
				}
				ServerClient victim1 = getClientByName(parameters[1], Client);
				if (victim1 != null)
				{
					if (warnings.ContainsKey(victim1.XUID))
					{
						warnings[victim1.XUID] = 0;
						this.TellClient(victim1.ClientNum, "Warnings cleared", false);
					}
				}
							
				return ChatType.CHAT_HIDE;
			}

			if (Message.StartsWith("!status"))
			{
				int w;
				string[] parameters = Message.Split(new char[] { ' ' });

				if (parameters.Length == 1)
				{
					if (!warnings.ContainsKey(Client.XUID))
						this.TellClient(Client.ClientNum, "Num: " + Client.ClientNum + "; Name: " + Client.Name + "; Warnings: ^10^7; XUID: " + Client.XUID, true);
					else
					{
						w = warnings[Client.XUID];
						this.TellClient(Client.ClientNum, "Num: " + Client.ClientNum + "; Name: " + Client.Name + "; Warnings: ^1" + w + "^7; XUID: " + Client.XUID, true);
					}
				}
				else
				{
					if (parameters[1].ToLower() == "all")
					{
						// This runs on its own thread because StatusAllClients pauses 4 seconds
						// per player. The thread is not joined, so OnSay returns CHAT_HIDE at
						// once.
						Thread status = new Thread(new ParameterizedThreadStart(StatusAllClients));
						status.Start(Client);
					}
					else
					{
						ServerClient victim = getClientByName(parameters[1], Client);
						if (victim != null)
						{
							if (!warnings.ContainsKey(victim.XUID))
								this.TellClient(Client.ClientNum, "Num: " + victim.ClientNum + "; Name: " + victim.Name + "; Warnings: ^10^7; XUID: " + victim.XUID, true);
							else
							{
								w = warnings[victim.XUID];
								this.TellClient(Client.ClientNum, "Num: " + victim.ClientNum + "; Name: " + victim.Name + "; Warnings: ^1" + w + "^7; XUID: " + victim.XUID, true);
							}	
						}
					}
				}
				return ChatType.CHAT_HIDE;
			}
			return ChatType.CHAT_SHOW;
		}

		/// <summary>
		/// Uses int.TryParse with its default styles, so a sign and surrounding spaces pass ("-1"
		/// counts as a number). Values beyond the Int32 range give false.
		/// </summary>
		public bool isNum(string value)
		{
			try
			{
				int x;
				return int.TryParse(value, out x);
			} catch {}
			return false;
		}

		/// <summary>
		/// Gets the requesting client as the thread argument and walks a client list fetched once,
		/// skipping slots whose XUID is empty. With ten players, the last line arrives about 36
		/// seconds after the first.
		/// </summary>
		public void StatusAllClients(object admin)
		{
			ServerClient admin_cast = (ServerClient)admin;
			List<ServerClient> clients = this.GetClients();
			foreach(var client in clients)
			{
				if (client.XUID != "")
				{
					int w = 0;
					lock (this) // AddWarning is synchronized on this instance
						if (warnings.ContainsKey(client.XUID)) w = warnings[client.XUID];
					this.TellClient(admin_cast.ClientNum, "Num: " + client.ClientNum + "; Name: " + client.Name + "; Warnings: ^1" + w + "^7; XUID: " + client.XUID, true);
					Thread.Sleep(4000);
				}
			}
		}

        /// <summary>
        /// Matches names by case-insensitive substring and returns a client only when exactly one
        /// matches; otherwise it tells the admin and returns null. For example, "al" with Alice and
        /// Alina connected counts 2 and gives null. An empty name, which two spaces in a command
        /// produce, matches every player.
        /// </summary>
        ServerClient getClientByName(string name, ServerClient admin)
		{
			List<ServerClient> clients = this.GetClients();
			int count = 0;
			ServerClient cl = null;
			foreach(var client in clients)
			{
				if (client.Name.ToLower().Contains(name.ToLower()))
				{
					count++;
					cl = client;
				}
			}
			if (count > 1) this.TellClient(admin.ClientNum, "Too many possibilities, use ClientID or more specific name", false);
			else if (count == 0) this.TellClient(admin.ClientNum, "Player not available", false);
			else return cl;
			return null;
		}

		/// <summary>
		/// Synchronized locks on this instance, the same lock StatusAllClients takes around its
		/// read.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		void AddWarning(ServerClient client, string reason = "warn")
		{
			int w;
			if (!warnings.ContainsKey(client.XUID)) 
				warnings.Add(client.XUID, 1);
			else 
				warnings[client.XUID] = warnings[client.XUID] + 1;
			w = warnings[client.XUID];
			// Example with max_warnings 2: the first call stores 1 and tells the player. The
			// second stores 2, which equals the maximum, so the count resets to 0 before the kick
			// command.
			if (w == max_warnings)
			{
				warnings[client.XUID] = 0;
				this.ServerCommand("kickClient " + client.ClientNum + " \"Kick: Too many warnings (^1" + w + "^7)\"");
			}
			else
			{
				if (reason == "warn")
					this.TellClient(client.ClientNum, "Warning (^1" + w + "^7)", false);
				else 
					if (reason == "not_authorized") 
						this.TellClient(client.ClientNum, "Warning (^1" + w + "^7): You are not authorized to use admin commands", false);
				else
					this.TellClient(client.ClientNum, "Warning (^1" + w + "^7): " + reason, false);
			}
		}

		/// <summary>
		/// Maps XUID to warning count; an entry is created on a player's first warning and is never
		/// removed.
		/// </summary>
		private Dictionary<string, int> warnings = new Dictionary<string, int>();
	}
}
