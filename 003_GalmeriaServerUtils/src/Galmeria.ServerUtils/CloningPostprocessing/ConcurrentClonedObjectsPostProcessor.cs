/*
 * For every clone source that has an entry in the clone map, adds the clone to the destination
 * product and destination view, applies the source's transform when one is set, and then modifies
 * the clone for the destination product. Sources without a clone pair are skipped, and for each
 * pair the three adapter calls happen in that order.
 */
using Galmeria.ServerUtils.Cloning;
using Galmeria.ServerUtils.CloningAdapters;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Cloning;

namespace Galmeria.ServerUtils.CloningPostprocessing
{
	[InstancePerMatchingLifetimeScope( typeof( IProjectLifetimeTag ) )]
	internal sealed class ConcurrentClonedObjectsPostProcessor : IConcurrentClonedObjectsPostProcessor
	{
		#region Fields

		private readonly IConcurrentClonedSpaceObjectAdapter _spaceObjectAdapter;

		#endregion

		#region Constructors

		public ConcurrentClonedObjectsPostProcessor( IConcurrentClonedSpaceObjectAdapter spaceObjectAdapter )
		{
			Guard.ThrowIf.Argument.IsNull(spaceObjectAdapter, nameof(spaceObjectAdapter));

			_spaceObjectAdapter = spaceObjectAdapter;
		}

		#endregion

		#region IConcurrentClonedObjectsPostProcessor Implementations

		public void PostProcess( CloningMultipleObjectsData cloningData, ICloneMap cloneMap, ICloningRepositoryAccess connection )
		{
			Guard.ThrowIf.Argument.IsNull( cloneMap, nameof( cloneMap ) );
			Guard.ThrowIf.Argument.IsNull( connection, nameof( connection ) );

			foreach ( (var source, var transform) in cloningData.CloneSources )
			{
				// A source missing from the map produces no error and no adapter call.
				if ( cloneMap.TryGetClonePair( source, out ClonePair clonePair ) )
				{
					_spaceObjectAdapter.AddClonedObjectToModel( clonePair.ClonedObject, cloningData.DestinationProduct, cloningData.ViewsCloningContext.DestinationView );

					// A null transform skips only the transform step, and adding and modifying the
					// clone still happen.
					if ( transform != null )
					{
						_spaceObjectAdapter.TransformClonedObject( connection.ReadAccess, cloneMap, clonePair, transform );
					}

					_spaceObjectAdapter.ModifyClonedObject( clonePair.ClonedObject, cloningData.DestinationProduct );
				}
			}
		}
		#endregion
	}
}
