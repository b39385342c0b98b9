using Galnevex.Library.Application.Commands;
using Galnevex.Library.Commands;
using Galnevex.Library.Queries;
using System.Data;
using System.Security.Cryptography.Xml;

namespace Galnevex.Library
{
    /// <summary>
    /// Callback that receives one selected data row.
    /// </summary>
    public delegate void SetDataRowDelegate(DataRow dataRow);
}
