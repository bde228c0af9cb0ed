/*
 * Four stations plus Null, which is the last member with value 4.
 */
namespace Hotfix.Standard.Taxi
{
    public enum Station
    {
        TechnologyCenter,
        HomeOfCreators,
        DigitalIPStreet,
        LiteraryWorld,
        Null
    }
}
