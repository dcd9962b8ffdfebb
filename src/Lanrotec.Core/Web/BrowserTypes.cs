/*
 * Browser kinds with power-of-two values from 1 to 32, declared without a Flags attribute.
 */
namespace Lanrotec.Core.Web
{
    public enum BrowserTypes
	{
        IE = 1,
        Chrome = 2,
        FireFox = 4,
        Opera = 8,
        Safari = 16,
        Mathon = 32
    }
}
