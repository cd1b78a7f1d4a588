using System;
using System.Configuration;
using System.Linq;
using Microsoft.Data.SqlClient;
using Sfcd.Utility;

namespace VelsaVel.AddUser
{
	/// <summary>An entry of the "Known logins" list: Windows authentication, or a SQL Server login read from App.config's &lt;connectionStrings/&gt;.</summary>
	public sealed class KnownLoginItem
	{
		/// <summary>The shared Windows-authentication entry. The form compares against it by reference.</summary>
		public static readonly KnownLoginItem IntegratedSecurity = new KnownLoginItem( "Use Windows Authentication ({0}\\{1})".Fmt( Environment.UserDomainName, Environment.UserName ), null, null );

		public KnownLoginItem( String itemText, String? loginUserId, String? loginPassword )
		{
			this.ItemText      = itemText ?? throw new ArgumentNullException(nameof(itemText));
			this.LoginUserId   = loginUserId;
			this.LoginPassword = loginPassword;
		}

		public String  ItemText      { get; }
		public String? LoginUserId   { get; }
		public String? LoginPassword { get; }

		/// <summary>One item per App.config connection string, named by its "name" and holding its User ID and Password.</summary>
		public static KnownLoginItem[] FromConfigurationManager()
		{
			return ConfigurationManager.ConnectionStrings
				.Cast<ConnectionStringSettings>()
				.Select( cs =>
				{
					SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder( cs.ConnectionString );
					return new KnownLoginItem( cs.Name, csb.UserID, csb.Password );
				})
				.ToArray();
		}
	}
}
