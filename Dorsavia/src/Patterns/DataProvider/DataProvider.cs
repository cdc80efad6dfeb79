using Dorsavia.Types;
using Dorsavia.ObjectModel;

namespace Dorsavia.Patterns.DataProvider
{
    /// <summary>
    /// Abstract base class for "data provider" implementations.
    /// 
    /// Data providers are classes that are used for accessing "primary data sources" on an "arbitrary-granularity manner".
    /// This means that the data provider is able to retrieve "individual information components" such as "the value of
    /// attribute 'userFirstName' of user with id Guid1" and at the same time "all values of attribute 'applicationName'
    /// for all applications that user with id Guid2 has been assigned to".
    /// 
    /// More specifically this means that the LANNELIO ArrowheadOnline server UI (ie. the custom JSF components, managed beans
    /// as well as the actual JSF pages) should interact with data providers ONLY, in CRUD (Create, Retrieve, Update, Delete)
    /// fashion. The target of direct CRUD type interaction should of course be the server main object model (see package
    /// Dorsavia.ObjectModel *), but no actual CRUD operations are to be directly implemented on the UI on user-demand calls.
    /// All user-demand (or possible automatic) calls by the UI target to retrieve/update single or multiple properties on
    /// single or multiple objects in the object model should be directed through the data provider instances.
    /// </summary>
    abstract public class DataProvider
    {
        //NOTE: data provider implementations should take special notice that object model tree structures are inherently in tree structured
        //qualities, in that *two object model objects can be linked to objects from same class, both carrying data of type @this.
        //For example, Application objects can contain child Application objects as well is the parent.
        //This means that any data provider operation which targets to retrieve data from tree structured objects must be written
        //to account for this *possible circular reference issue.

        protected DataProvider()
        {
            //NOP
        }        
    }
}
