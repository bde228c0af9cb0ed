/*
 * Declares an empty public class with no members or behaviour.
 */
namespace MinimalNuwa
{
    public class Class1
    {
    }
}
