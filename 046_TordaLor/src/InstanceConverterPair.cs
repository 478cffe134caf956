/*
 * Immutable pairing of an instance type with a converter type that acts as a value. Equality, hash
 * and text come from both members, so two pairs built separately from equal types match as keys.
 */
using System;
using System.Collections.Generic;

internal sealed class InstanceConverterPair<TL, TR>
{
    public TL InstanceType { get; }

    public TR ConverterType { get; }

    public InstanceConverterPair(TL instanceType, TR converterType)
    {
        InstanceType = instanceType;
        this.ConverterType = converterType;
    }

    public override bool Equals(object? obj)
    {
        if (this == obj)
        {
            return true;
        }

        return obj is InstanceConverterPair<TL, TR> other
            && EqualityComparer<TL>.Default.Equals(InstanceType, other.InstanceType)
            && EqualityComparer<TR>.Default.Equals(this.ConverterType, other.ConverterType);
    }

    public override int GetHashCode()
    {
        // InstanceConverterPair mixes InstanceType in first and adds ConverterType last, so
        // swapping the two values normally gives a different hash.
        return
            (
                unchecked(
                    (
                        (323536015 * -1521134295) + EqualityComparer<TL>.Default.GetHashCode(InstanceType)
                    ) * -1521134295
                )
            )
            + EqualityComparer<TR>.Default.GetHashCode(this.ConverterType);
    }

    public override string ToString()
    {
        return string.Format(
            null,
            ResourceStrings.GetString(7502),
            InstanceType?.ToString(),
            this.ConverterType?.ToString());
    }
}
