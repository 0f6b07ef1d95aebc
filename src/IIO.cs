/// <summary>
/// Persistence helper that takes a DCIo: it reads, writes and removes JSON data or strings by file
/// path, and also converts paths and encrypts or decrypts strings.
/// </summary>
public interface IIO
{
	void removePersistentData(DCIo io, string filepath);
	T readPersistentData<T>(DCIo io, string filepath) where T : JsonData<T>;
	string readPersistentString(DCIo io, string filepath);
	void writePersistentData<T>(DCIo io, string filepath, JsonData<T> data);
	void writePersistentString(DCIo io, string filepath, string message);
	string toPrivacy(string path);
	string encrypt(string message);
	string decrypt(string secret);
}
