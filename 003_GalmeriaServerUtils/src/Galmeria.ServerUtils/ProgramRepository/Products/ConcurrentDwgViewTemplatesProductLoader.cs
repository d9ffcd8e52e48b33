/*
 * Product loader for the repository whose file is named 2DViewTemplates; the base class does the
 * loading, and this class only supplies that name.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.BasicData.DwgViewTemplate;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ServerUtils.ImportToProject;
using Prisarix.Collections.WriteProtected.Constant;
using Prisarix.Common.Guard;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentDwgViewTemplatesProductLoader : ConcurrentProgramProductLoaderBase
{
	/// <summary>
	/// The standard product data provider is passed to the base as the provider that receives each
	/// product read.
	/// </summary>
	public ConcurrentDwgViewTemplatesProductLoader(IConcurrentImportToProjectRepositoryHelper importHelper, IConcurrentReadWriteStandardProductDataProvider templateProductDataProvider) 
		: base(importHelper, templateProductDataProvider)
	{
		ThrowIf.Argument.IsNull(templateProductDataProvider);
		ThrowIf.Argument.IsNull(importHelper);
	}

	/// <summary>
	/// Matched case-insensitively against repository file names without the .repository extension.
	/// </summary>
	public override string RepositoryName => "2DViewTemplates";
}
