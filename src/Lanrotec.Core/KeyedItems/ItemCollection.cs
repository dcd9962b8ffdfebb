using System.Security.Cryptography;
using Lanrotec.Core.Lic;

namespace KeyedItems
{
	/// <summary>KeyedCollection of NamedItem entries, keyed by the name each entry reports.</summary>
	internal class ItemCollection<T> : System.Collections.ObjectModel.KeyedCollection<string, jJ6efDiYBY1jGMGaCA.NamedItem<T>> where T : struct {

		/// <summary>Specifies how to get the key from a NamedItem</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override string GetKeyForItem(jJ6efDiYBY1jGMGaCA.NamedItem<T> item) { return item.lkcuos060x(); }
	}
}
