namespace Galmeria.ModelsRepository.DataProvider.Exceptions;

/// <summary>
/// Данные записаны более новой схемой определений типов, чем та, что знает программа.
/// </summary>
public sealed class IncompatibleTypeDefinitionSchemaException(int schemaVersion, int supportedSchemaVersion)
    : Exception($"Type definition schema {schemaVersion} is newer than the supported schema {supportedSchemaVersion}");
