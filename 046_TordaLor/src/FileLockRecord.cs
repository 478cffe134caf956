/*
 * Holds four values of caller-chosen types as one immutable record, set once by the constructor
 * and only read afterward through its properties. Equality and hashing both work by value over all
 * four fields in a fixed order, so two records built from equal arguments match as dictionary keys
 * or set members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class FileLockRecord<TName, TFile, TThreshold, TLockingModel>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TName name;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFile file;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TThreshold threshold;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLockingModel lockingModel;


    public TName Name
    {
        get
        {
            return this.name;
        }
    }


    public TFile File
    {
        get
        {
            return this.file;
        }
    }


    public TThreshold Threshold
    {
        get
        {
            return this.threshold;
        }
    }


    public TLockingModel LockingModel
    {
        get
        {
            return this.lockingModel;
        }
    }


    [DebuggerHidden]
    public FileLockRecord(TName name, TFile file, TThreshold threshold, TLockingModel lockingModel)
    {
        this.name = name;
        this.file = file;
        this.threshold = threshold;
        this.lockingModel = lockingModel;
    }


    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        FileLockRecord<TName, TFile, TThreshold, TLockingModel> other = obj as FileLockRecord<TName, TFile, TThreshold, TLockingModel>;
        // Equal when it is the same reference, or when obj is this exact record type and every
        // field matches under its type's default comparer; a null or differently typed obj gives
        // false.
        return this == other || (other != null && EqualityComparer<TName>.Default.Equals(this.name, other.name) && EqualityComparer<TFile>.Default.Equals(this.file, other.file) && EqualityComparer<TThreshold>.Default.Equals(this.threshold, other.threshold) && EqualityComparer<TLockingModel>.Default.Equals(this.lockingModel, other.lockingModel));
    }


    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Folds the four field hashes in declaration order into a seed, multiplying by the same
        // constant before each add, so equal records hash alike and swapping field values changes
        // the result.
        return (((unchecked(904936100 * -1521134295) + EqualityComparer<TName>.Default.GetHashCode(this.name)) * -1521134295 + EqualityComparer<TFile>.Default.GetHashCode(this.file)) * -1521134295 + EqualityComparer<TThreshold>.Default.GetHashCode(this.threshold)) * -1521134295 + EqualityComparer<TLockingModel>.Default.GetHashCode(this.lockingModel);
    }


    [DebuggerHidden]
    public override string ToString()
    {
        // Null fields reach the format as null arguments instead of having ToString called on
        // them.
        return string.Format(null, ResourceStrings.GetString(27986), new object[]
        {
            (this.name != null) ? this.name.ToString() : null,
            (this.file != null) ? this.file.ToString() : null,
            (this.threshold != null) ? this.threshold.ToString() : null,
            (this.lockingModel != null) ? this.lockingModel.ToString() : null
        });
    }
}
