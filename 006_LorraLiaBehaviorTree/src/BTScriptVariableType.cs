/*
 * Lists the value types a script variable can hold; Custom is first, so it is the default.
 */
namespace LorraLia.BehaviorTree;

public enum BTScriptVariableType
{
    Custom,
    String,
    Boolean,
    Integer,
    Float,
    Vector2,
    Vector3,
    Point,
    Size,
    Rectangle,
    TimeSpan,
    DateTime,
}
