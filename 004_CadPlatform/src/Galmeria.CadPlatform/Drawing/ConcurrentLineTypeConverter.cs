/*
 * Converts a line type to the id of its record in the database of an entity by asking the injected
 * provider. The database is taken from the entity's database provider through the open-object
 * service.
 */
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.CadPlatform.CadObjectInheritors;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Drawing
{
    [InstancePerMatchingLifetimeScope(typeof(IApplicationLifetimeTag))]
    internal sealed class ConcurrentLineTypeConverter : IConcurrentLineTypeConverter
    {
        private readonly IConcurrentLineTypeProvider _lineTypeProvider;

        public ConcurrentLineTypeConverter(IConcurrentLineTypeProvider lineTypeProvider)
        {
            Guard.ThrowIf.Argument.IsNull(lineTypeProvider);

            _lineTypeProvider = lineTypeProvider;
        }

        public ObjectId Convert(IEntityDatabaseProvider databaseProvider, OpenCadObjectService openCadObjectService, LineType lineType)
        {
            Guard.ThrowIf.Argument.IsNull(databaseProvider);

            // The database is resolved on every call, not cached. What comes back when the line
            // type is absent is decided by GetLineIdOrDefault.
            return _lineTypeProvider.GetLineIdOrDefault(databaseProvider.GetDatabase(openCadObjectService), lineType);
        }
    }
}
