/*
 * Serializable wrapper that carries one hash string set at construction.
 */
using System;

[Serializable]
public class MTContentHash {
    public string hash;

    public MTContentHash(string hash) => this.hash = hash;
}
