/*
 * Contract for turning a file path into a checksum string.
 */
namespace cybevo.Checksum
{
 public interface IChecksumString
 {
  string GetChecksum(string FilePath);
 }
}
