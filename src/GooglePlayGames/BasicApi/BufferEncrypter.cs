/*
 * Signature of a byte-buffer transform whose bool flag selects the direction.
 */
namespace GooglePlayGames.BasicApi
{
    public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
