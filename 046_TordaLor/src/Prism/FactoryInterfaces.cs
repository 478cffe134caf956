namespace TordaLor.Prism;

/// <summary>
/// Creates instances of T; the arguments are passed to the constructor of the created object
/// (the container supplies the remaining dependencies).
/// </summary>
public interface IFactory<out T>
{
    T Create();
}

public interface IFactory<out T, in TParam1>
{
    T Create(TParam1 param1);
}

public interface IFactory<out T, in TParam1, in TParam2>
{
    T Create(TParam1 param1, TParam2 param2);
}

public interface IFactory<out T, in TParam1, in TParam2, in TParam3>
{
    T Create(TParam1 param1, TParam2 param2, TParam3 param3);
}

public interface IFactory<out T, in TParam1, in TParam2, in TParam3, in TParam4>
{
    T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4);
}

public interface IFactory<out T, in TParam1, in TParam2, in TParam3, in TParam4, in TParam5>
{
    T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5);
}

/// <summary>
/// Creates instances of T registered under the given name.
/// </summary>
public interface INamedFactory<out T>
{
    T Create(string name);
}

public interface INamedFactory<out T, in TParam1>
{
    T Create(string name, TParam1 param1);
}

public interface INamedFactory<out T, in TParam1, in TParam2>
{
    T Create(string name, TParam1 param1, TParam2 param2);
}

public interface INamedFactory<out T, in TParam1, in TParam2, in TParam3>
{
    T Create(string name, TParam1 param1, TParam2 param2, TParam3 param3);
}

/// <summary>
/// Converts a value of one type into another.
/// </summary>
public interface IConverter<in TSource, out TTarget>
{
    TTarget Convert(TSource value);
}
