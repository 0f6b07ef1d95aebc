/// <summary>
/// Serves as one shared entry point for persistent storage and string encryption, and forwards
/// every call to an IIO implementation chosen in the constructor. Callers reach it through the
/// lazily created instance property.
/// </summary>
public class DCIo {
	private static DCIo mInstance;
	private IIO implement;

	public DCIo() {
		// The backing implementation is fixed here; the persistence calls pass this facade along
		// to it.
		implement = new ImpIOAndroid();
	}

	public static DCIo instance {
		get {
			if (mInstance == null) {
				mInstance = new DCIo();
			}
			return mInstance;
		}
	}

	public void removePersistentData(string filepath) {
		implement.removePersistentData(this, filepath);
	}

	public T readPersistentData<T>(string filepath) where T : JsonData<T> {
		return implement.readPersistentData<T>(this, filepath);
	}

	public string readPersistentString(string filepath) {
		return implement.readPersistentString(this, filepath);
	}

	/// <summary>
	/// Null data or a null message is skipped without error, so writing null never clears a stored
	/// entry; removePersistentData does that.
	/// </summary>
	public void writePersistentData<T>(string filepath, JsonData<T> data) {
		if (data != null) {
			implement.writePersistentData<T>(this, filepath, data);
		}
	}

	public void writePersistentString(string filepath, string message) {
		if (message != null) {
			implement.writePersistentString(this, filepath, message);
		}
	}

	public string toPrivacy(string key) {
		return implement.toPrivacy(key);
	}

	public string encrypt(string message) {
		return implement.encrypt(message);
	}

	public string decrypt(string secret) {
		return implement.decrypt(secret);
	}

	~DCIo() {
		implement = null;
	}
}
