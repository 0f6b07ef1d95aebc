/*
 * Stores, reads and removes a key, and also supplies a client id.
 */
using UnityEngine;

public interface IAuth
{
    string getKey();
    void saveKey(string key);
    void removeKey();
    string getClientId();
}
