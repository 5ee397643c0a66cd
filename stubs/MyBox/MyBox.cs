// Stand-in for MyBox: ConditionalField only changes what the editor shows, so it does nothing here.
namespace MyBox
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ConditionalFieldAttribute : System.Attribute
    {
        public ConditionalFieldAttribute(string fieldToCheck, object compareValue) { }
    }
}
