/*
 * The flags sit in bits 24 to 26, so FlipX and Rot90 together give 0x5000000.
 */
using UnityEngine;

/// <summary>
/// TileMap flags. Stored in tileInfo. Mostly defunct.
/// </summary>
[System.Flags]
public enum tk2dTileFlags {
    None = 0,
    FlipX = 1 << 24,
    FlipY = 1 << 25,
    Rot90 = 1 << 26,
}
