/*
 * Called after a database object or entity is deserialized; C# picks the overload from the
 * argument's static type at compile time.
 */
namespace Galmeria.CadPlatform.Reactors.DeserializationReactors;

public interface IDbObjectDeserializationReactor
{
    void ObjectDeserialized (CadEnvironment cadEnvironment, CadDbObjectBase cadDbObjectBase);
    void ObjectDeserialized (CadEnvironment cadEnvironment, CadDbEntityBase cadDbEntityBase);
}
