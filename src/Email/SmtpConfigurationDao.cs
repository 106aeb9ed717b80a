/*
 * Reads and writes SmtpConfiguration records through EntityDao. Each public method opens its own
 * Access on Strings.IIOQDatabase and disposes it on return. LoadAll adds server names that are not
 * already stored, read from JSON SmtpServer values returned by two further queries, and then
 * appends two fixed entries. Update(serverName, maxConcurrence) looks a configuration up by
 * trimmed name and then either changes it or inserts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.ServerCluster.Utils;
using PELDEBEX.Utils.Common;
using PELDEBEX.Utils.Json;

namespace PELDEBEX.ServerCluster.Email
{
    public class SmtpConfigurationDao : ISmtpConfigurationDao
	{
		public SmtpConfiguration Get(Guid id)
		{
			using (Access access = Access.NewAccess(Strings.IIOQDatabase))
			{
				return EntityDao<SmtpConfiguration>.Read(access, id);
			}
		}

		public IList<SmtpConfiguration> LoadAll()
		{
			using (Access access = Access.NewAccess(Strings.IIOQDatabase))
			{
				string sqlExpression = UsMasterDatabase.SqlExpression.SmtpConfigLoadAll;

				// Stored configurations are loaded first so the names from the later queries can
				// be checked against them.
				IList<SmtpConfiguration> list = EntityDao<SmtpConfiguration>.LoadAll(access, sqlExpression, null, 120);

				// The set merges names that differ only in letter case, so two spellings of one
				// host yield a single extra entry.
				HashSet<string> hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				sqlExpression = UsMasterDatabase.SqlExpression.ExtendedSmtpConfigLoadAllFromIExchangeDataForMail;

				foreach (String one in EntityDao.LoadAll<String>(access, sqlExpression, null, 120))
				{
					if (one != null)
					{
						// Each non-null string is parsed as JSON into an SmtpServer, and only its
						// Name is used.
						SmtpServer server = JsonUtils.FromJson<SmtpServer>(one);

						if (!String.IsNullOrWhiteSpace(server.Name))
						{
							if (!list.Any(e => StringUtils.EqualsInvariant(e.ServerName, server.Name)))
							{
								hashSet.Add(server.Name);
							}
						}
					}
				}

				sqlExpression = UsMasterDatabase.SqlExpression.LoadAllNotDeletedSmtpConfigInIExchangeDataForMail;

				foreach (String one in EntityDao.LoadAll<String>(access, sqlExpression, null, 120))
				{
					if (one != null)
					{
						SmtpServer server = JsonUtils.FromJson<SmtpServer>(one);

						// Unlike the first source, this one also skips names that end with '#'.
						if (!String.IsNullOrWhiteSpace(server.Name) && !server.Name.EndsWith("#"))
						{
							if (!list.Any(e => StringUtils.EqualsInvariant(e.ServerName, server.Name)))
							{
								hashSet.Add(server.Name);
							}
						}
					}
				}

				// The added configurations carry only ServerName, and every other property keeps
				// its default value.
				foreach (String one in hashSet)
				{
					SmtpConfiguration conf = new SmtpConfiguration { ServerName = one };

					list.Add(conf);
				}

				// These two entries are appended on every call, after everything else, without
				// checking the names already in the list.
				list.Add(new SmtpConfiguration {ServerName = Option.DeletedSmtpServerCaseInsensitive});
				list.Add(new SmtpConfiguration {ServerName = Option.GoogleSmtpServerInsensitive});

				return list;
			}
		}

		public SmtpConfiguration Save(SmtpConfiguration smtpConfiguration)
		{
			using (Access access = Access.NewAccess(Strings.IIOQDatabase))
			{
				// ServerName must not be null, since Trim is called on it. The trimmed name is
				// what gets stored.
				smtpConfiguration.ServerName = smtpConfiguration.ServerName.Trim();

				EntityDao<SmtpConfiguration>.Insert(access, smtpConfiguration);

				return smtpConfiguration;
			}
		}

		public SmtpConfiguration Update(SmtpConfiguration smtpConfiguration)
		{
			using (Access access = Access.NewAccess(Strings.IIOQDatabase))
			{
				smtpConfiguration.ServerName = smtpConfiguration.ServerName.Trim();

				EntityDao<SmtpConfiguration>.Update(access, smtpConfiguration);

				return smtpConfiguration;
			}
		}

		public void Delete(Guid id)
		{
			using (Access access = Access.NewAccess(Strings.IIOQDatabase))
			{
				EntityDao<SmtpConfiguration>.Delete(access, id);
			}
		}

		public void Update(String serverName, Int32 maxConcurrence)
		{
			Parameters parameters = new Parameters();
			// The name is trimmed before the lookup, so padded input still finds the stored name.
			parameters.Add("ServerName", serverName.Trim(), null);

			using (Access access = Access.NewAccess(Strings.IIOQDatabase))
			{
				SmtpConfiguration conf = EntityDao<SmtpConfiguration>.Load(access, UsMasterDatabase.SqlExpression.SmtpConfigLoadByName, parameters);

				if (conf != null)
				{
					// When the stored value already equals maxConcurrence, nothing is written.
					if (conf.MaxConcurrence != maxConcurrence)
					{
						conf.MaxConcurrence = maxConcurrence;

						// Update and Save open their own Access, so the write does not run on the
						// access used for this lookup.
						Update(conf);
					}
				}
				else
				{
					conf = new SmtpConfiguration {ServerName = serverName.Trim(), MaxConcurrence = maxConcurrence};

					Save(conf);
				}
			}
		}
	}
}
