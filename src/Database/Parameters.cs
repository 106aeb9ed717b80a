using Dapper;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// The parameters of a query; a name given as p_name fills the placeholder @name.
    /// </summary>
    public class Parameters : DynamicParameters
    {
        public void Add(string name, object value)
        {
            base.Add(name.StartsWith("p_") ? name.Substring(2) : name, value);
        }
    }
}
