/*
 * Converts a text style to a style id in an entity's database. It uses the injected provider's id
 * when one exists, and otherwise falls back to the database's current text style.
 */
using Galmeria.CadInterop.Objects.Primitives;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.CadPlatform.CadObjectInheritors;
using Galmeria.CadInterop.Services;

namespace Galmeria.CadPlatform.Drawing
{
    [InstancePerMatchingLifetimeScope(typeof(IApplicationLifetimeTag))]
    internal sealed class ConcurrentTextStyleConverter : IConcurrentTextStyleConverter
    {
        private readonly IConcurrentTextStyleProvider _textStyleProvider;

        public ConcurrentTextStyleConverter(IConcurrentTextStyleProvider textStyleProvider)
        {
            Guard.ThrowIf.Argument.IsNull(textStyleProvider);

            _textStyleProvider = textStyleProvider;
        }

        public ObjectId Convert(IEntityDatabaseProvider databaseProvider, OpenCadObjectService openCadObjectService, TextStyle textStyle)
        {
            Guard.ThrowIf.Argument.IsNull(databaseProvider);

            var databaseCookie = databaseProvider.GetDatabase(openCadObjectService);
            // Lookups are keyed by database id, so one style can map to different ids in different
            // databases.
            if (!_textStyleProvider.TryGetTextStyleId(databaseCookie.Id, textStyle, out ObjectId result))
            {
                // On a miss, result is overwritten by the current style, so Convert never reports
                // a missing style to its caller.
                result = databaseCookie.GetCurrentTextStyleId();
            }

            return result;
        }
    }
}
