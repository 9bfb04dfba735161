// Stand-ins for the UnityScript runtime's Boo.Lang.Hash and UnityScript.Lang.Array, which can't be had
// here: a hashtable, and a list with the JavaScript calls that the scripts make.
namespace Boo.Lang
{
	public class Hash : System.Collections.Hashtable {}
}

namespace UnityScript.Lang
{
	public class Array : System.Collections.ArrayList
	{
		public int length { get { return Count; } }
		public void push (object value) { Add(value); }
		public void unshift (object value) { Insert(0, value); }

		public object shift ()
		{
			var first = this[0];
			RemoveAt(0);
			return first;
		}
	}
}
