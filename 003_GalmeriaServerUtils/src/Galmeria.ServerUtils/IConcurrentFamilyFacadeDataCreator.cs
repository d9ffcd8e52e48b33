/*
 * Declares two ways to build family facade data from a family description: one for ordinary
 * families and one for program families.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Families;

namespace Galmeria.ServerUtils
{
	public interface IConcurrentFamilyFacadeDataCreator
	{
		IFamilyFacadeData CreateFamilyData(IFamilyDescription familyDescription);

		IFamilyFacadeData CreateProgramFamilyData(IFamilyDescription familyDescription);
	}
}
