/*
 * Immutable value wrapping one project reference path; two instances are equal when their path
 * strings are equal.
 */
namespace LorraLia.Repl;

public readonly record struct CsharpProjectReference(string Path);
