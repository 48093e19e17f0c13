/*
 * An Entry subclass that adds no members of its own.
 */
using Xamarin.Forms;

namespace CustomRenderer
{
    public class MyEntry : Entry
    {
    }
}
