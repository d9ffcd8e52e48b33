namespace Galmeria.ModelsRepository;

public static class RepositorySchema
{
    /// <summary>
    /// Версия схемы определений типов, которой эта программа пишет и читает репозиторий.
    /// </summary>
    public const int TypeDefinitionSchemaVersion = 1;
}
