/*
 * Encrypts the third argument with the given key and salt, then prints the ciphertext and its
 * decryption.
 */
using System;
using calrira;

if (args.Length < 3)
{
    Console.WriteLine("usage: dotnet run --project example -- KEY SALT TEXT");
    return;
}

wx_crypt crypt = new wx_crypt();
crypt.Key = args[0];
crypt.Salt = args[1];
string cryptoText = crypt.Encrypt(args[2]);
Console.WriteLine(cryptoText);
Console.WriteLine(crypt.Decrypt(cryptoText));
