/*
 * Contract for a source that returns a digest as a byte array and takes no arguments.
 */
namespace Digests
{
    internal interface IDigestProvider
	{
        byte[] ComputeDigest();
	}
}
