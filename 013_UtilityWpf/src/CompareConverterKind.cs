/*
 * Names three comparison kinds: equality, less-than and greater-than.
 */
namespace Utility.Wpf;

public enum CompareConverterKind
{
    Equal,
    LessThan,
    GreaterThan,
}
