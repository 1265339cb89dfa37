// Stand-in for SQL Server's EXECUTE of a stored procedure, which PostgreSQL lacks: the procedure is a
// function there (db/schema.sql), so "EXECUTE name args" is sent as "SELECT * FROM name(args)".
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace VeldaLix.Stubs;

public class ExecuteProcedureInterceptor : DbCommandInterceptor
{
    public override ValueTask<InterceptionResult<DbDataReader>> ReaderExecutingAsync(DbCommand command,
        CommandEventData eventData, InterceptionResult<DbDataReader> result, CancellationToken cancellationToken = default)
    {
        command.CommandText = Regex.Replace(command.CommandText, @"^\s*EXECUTE\s+(\w+)\s+(.*)$", "SELECT * FROM $1($2)",
            RegexOptions.Singleline);
        return base.ReaderExecutingAsync(command, eventData, result, cancellationToken);
    }
}
