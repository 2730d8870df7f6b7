/*
 * Opaque handle returned for a buffered element so attributes can be attached to it later.
 */
namespace DorreVan.Common.Ceement.CeeWriter
{
	public interface ICeeElementSequence{
		int getValue();
	}
}
