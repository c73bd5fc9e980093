/*
 * Declares a delegate that maps a bool flag and a byte array to a byte array.
 */
#pragma warning disable 1591
namespace GooglePlayGames.BasicApi
{
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
#pragma warning restore 1591
