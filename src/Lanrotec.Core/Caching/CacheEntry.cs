/*
 * Pairs a string key with a struct value, both set only by the constructor.
 */
namespace Caching
{
  internal class CacheEntry<T> where T : struct
  {
    private string key;
    private T value;

    public string GetKey() => this.key;

    public T Value => this.value;

    public CacheEntry(string key, T value)
    {
      this.key = key;
      this.value = value;
    }
  }
}
