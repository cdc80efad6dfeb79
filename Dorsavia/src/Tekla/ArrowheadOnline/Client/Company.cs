namespace Tekla.ArrowheadOnline.Client
{
	using System.Collections;
	using System.Collections.Generic;
	using Dorsavia.Binding.Sql;
	using Dorsavia.ObjectModel;
	using Dorsavia.Patterns;
	using Dorsavia.Patterns.DataProvider;
	using Dorsavia.ServerInterface.Command;
	using Dorsavia.Utilities.Jdbc;
	using System.Text;

	/// <summary>
	/// Helper class for querying company-related objects from A-Online service.
	/// </summary>
	///
	public sealed class Company
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		///
		private Company()
		{
		}

		/// <summary>
		/// Execute 'companiesByCompanyNameLike' query. The query is for all companies where the given
		/// string appears either in the name of the company, or in the name value of the company naming system list.
		/// </summary>
		/// 
		/// <param name="companyNameBegin">the beginning of the company name to search for; returned companies
		/// are not required to have a company name beginning with the given string, just containing the string
		/// somewhere</param>
		/// 
		/// <returns>query result (<see cref="Response"/>)</returns>
		/// 
		public static Response QueryCompanies(string companyNameBegin)
		{
			Response response = null;
			StringBuilder filter = new StringBuilder();
			// A null argument adds nothing before the wildcard.
			if (companyNameBegin != null)
			{
				filter.Append(companyNameBegin);
			}
			// A trailing wildcard is always appended, so a null or empty argument yields a lone
			// '%' and matches every company. Wildcards inside the argument pass through unescaped.
			filter.Append('%');

			// The pattern goes in as a bound parameter rather than being spliced into query text.
			StringTypeSetter param = new StringTypeSetter(filter.ToString());
			// Exactly one parameter is bound, so the server-side query must take exactly one.
			IList parameters = new List<StringTypeSetter>(1);
			parameters.Add(param);
           
			// The null first argument leaves the query text to the server, which resolves it from
			// the command name.
			QueryDefinition<Dorsavia.ObjectModel.Company> definition = new JdbcQueryDefinition<Dorsavia.ObjectModel.Company>(null, parameters);

			NamedQuery<Dorsavia.ObjectModel.Company> command = new NamedQuery<Dorsavia.ObjectModel.Company>();
			command.QueryDefinition = definition;
			// This name must match a query registered on the server; a mismatch only shows up when
			// the command runs.
			command.Name = "companiesByCompanyNameLike";
			response = new ServerCommands().ExecuteCommand(command);

			return response;
		}

		/// <summary>
		/// Execute 'allCompanies' query. The query is for all companies in Online.
		/// </summary>
		/// 
		/// <returns>query result (<see cref="Response"/>)</returns>
		/// 
		public static Response QueryAllCompanies()
		{
			Response response = null;

			// No parameters are bound, so the server query must take none.
			QueryDefinition<Dorsavia.ObjectModel.Company> definition = new JdbcQueryDefinition<Dorsavia.ObjectModel.Company>(null, null);

			NamedQuery<Dorsavia.ObjectModel.Company> command = new NamedQuery<Dorsavia.ObjectModel.Company>();
			command.QueryDefinition = definition;
			command.Name = "allCompanies";

			// Each call creates a new ServerCommands instance; nothing is cached between calls.
			response = new ServerCommands().ExecuteCommand(command);
			return response;
		}

		/// <summary>
		/// Execute 'allCompanyNames' query. The query is for all company naming system names (as text strings) in Online.
		/// </summary>
		/// 
		/// <returns>query result (<see cref="Response"/>)</returns>
		/// 
		public static Response QueryAllCompanyNames()
		{
			Response response = null;

			// This uses the Company type even though the query returns names as text.
			QueryDefinition<Dorsavia.ObjectModel.Company> definition = new JdbcQueryDefinition<Dorsavia.ObjectModel.Company>(null, null);

			NamedQuery<Dorsavia.ObjectModel.Company> command = new NamedQuery<Dorsavia.ObjectModel.Company>();
			command.QueryDefinition = definition;
			command.Name = "allCompanyNames";

			response = new ServerCommands().ExecuteCommand(command);
			return response;
		}
	}
}
