// Stand-in for Boo.Lang's list (the BCL list).
namespace Boo.Lang
{
    public class List<T> : System.Collections.Generic.List<T> { }
}
