/*
 * Data-contract error codes grouped by hundreds: the 100s for SQL database connection and command
 * timeouts, 200 for a WCF service connection timeout.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract(Name = "ErrorCode")]
    public enum ErrorCode
    {
        [EnumMember]
        NotApplicable = 00,
        [EnumMember]
        SqlDatabaseConnectionTimeout = 100,
        [EnumMember]
        SqlDatabaseCommandTimeout = 101,
        [EnumMember]
        WcfServiceConnectionTimout = 200
    }
}
