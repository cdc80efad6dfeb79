/*
 * Round-trips a successful response carrying a generic query result of one company through the XML
 * serializer. It checks that the generic result type, the company's id and name, and its empty
 * property dictionary all survive writing and reading back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dorsavia.ObjectModel;
using Dorsavia.Patterns;
using Dorsavia.ServerInterface.Command;
using Xunit;

namespace Tekla.Network.Services.Tests
{
    public class SerializerTests
    {
        [Fact]
        public void GenericQueryResultWithPropertiesComesBackWhole()
        {
            var company = new Company(Guid.NewGuid()) { CompanyName = "Acme" };
            var response = new Response(Response.StatusCodeSuccessOk, new QueryResult<Company>(new List<Company> { company }) { ResultCode = OperationResult.ResultCodeSuccess });
            var xml = new StringWriter();
            new DukeXmlSerializer().Serialize(response, xml);

            var read = (Response)new DukeXmlSerializer().Deserialize(new StringReader(xml.ToString()));

            Assert.True(read.IsOperationSuccessful());
            Company readCompany = Assert.Single(Assert.IsType<QueryResult<Company>>(read.OperationResult).Result);
            Assert.Equal(company.Id, readCompany.Id);
            Assert.Equal("Acme", readCompany.CompanyName);
            // An empty property dictionary comes back empty rather than null.
            Assert.Empty(readCompany.ObjectPropertyDictionary);
        }
    }
}
