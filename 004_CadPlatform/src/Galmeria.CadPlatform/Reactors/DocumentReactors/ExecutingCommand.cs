/*
 * Identifies a command being run against a specific document database, as a value compared by
 * command name and database id.
 */
using Galmeria.CadInterop.Objects.Primitives;
using System.Runtime.CompilerServices;

namespace Galmeria.CadPlatform.Reactors.DocumentReactors
{
    public readonly record struct ExecutingCommand : IEquatable<ExecutingCommand>
    {
        private readonly string _executingCommandName;
        private readonly CadDatabaseId _documentDatabaseId;

        public ExecutingCommand(string name, CadDatabaseId documentDatabaseId)
        {
            Guard.ThrowIf.Argument.IsNull(documentDatabaseId);
            Guard.ThrowIf.Argument.IsNull(name);

            // Upper-casing with the current culture makes names that differ only in letter case
            // equal under the record's generated equality, for example "line" and "LINE".
            _executingCommandName = name.ToUpper();
            _documentDatabaseId = documentDatabaseId;
        }

        /// <summary>
        /// Имя команды
        /// </summary>
        public string Name => _executingCommandName;
        /// <summary>
        /// Id базы данных документа для которой выполняется команда
        /// </summary>
        public CadDatabaseId DocumentDatabaseId => _documentDatabaseId;
    }
}
