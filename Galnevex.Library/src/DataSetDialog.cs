/*
 * Callback that DataBaseProviderMySQL.Insert hands each new row to fill before writing it.
 */
using System.Data;
using System.Security.Cryptography.Xml;

namespace Galnevex.Library
{
    public delegate void SetDataRowDelegate(DataRow dataRow);
}
