/*
 * Saves five survival flags held in BGameCenterManager to a small binary file under the persistent
 * data path, and restores them. The class doubles as its own record type: Save copies the flags
 * into an instance that write serializes, and Load reads an instance back and copies its fields
 * out. A missing file, a wrong header or an I/O failure while reading all lead to
 * SaveDefaultValues. That method writes a record with every flag false and then loads it.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class GameCenterSaveLoadManager {
  /// <summary>
  /// Written first as a length-prefixed string; read returns null for any file whose first string
  /// differs.
  /// </summary>
  private const string fileHeader = "gcsave";

  private static string filePath {
    get {
      return Application.persistentDataPath + "/gcsavedgame.dat";
    }
  }

  public static void Save() {
    GameCenterSaveLoadManager data = new GameCenterSaveLoadManager();

    data.survivedGrass = BGameCenterManager.SurvivedGrass;
    data.survivedIce = BGameCenterManager.SurvivedIce;
    data.survivedLava = BGameCenterManager.SurvivedLava;
    data.survivedSpace = BGameCenterManager.SurvivedSpace;
    data.survivedAll = BGameCenterManager.SurvivedAll;

    write(data);
  }

  public static void SaveDefaultValues() {
    // save the defaults first
    write(new GameCenterSaveLoadManager());

    // load the saved default values
    Load();
  }

  /// <summary>
  /// On a missing or unreadable file, this goes through SaveDefaultValues, which calls Load again
  /// on the file it has just written.
  /// </summary>
  public static void Load() {
    if (File.Exists(filePath)) {
      GameCenterSaveLoadManager data = read();

      if (data == null) {
        SaveDefaultValues();
        return;
      }

      BGameCenterManager.SurvivedGrass = data.survivedGrass;
      BGameCenterManager.SurvivedIce = data.survivedIce;
      BGameCenterManager.SurvivedLava = data.survivedLava;
      BGameCenterManager.SurvivedSpace = data.survivedSpace;
      BGameCenterManager.SurvivedAll = data.survivedAll;
    }
    else {
      SaveDefaultValues();
    }
  }

  static void write(GameCenterSaveLoadManager _data) {
    // File.Create replaces any existing file; the order of the fields written here must match the
    // order in which read reads them.
    using (BinaryWriter writer = new BinaryWriter(File.Create(filePath))) {
      writer.Write(fileHeader);
      writer.Write(_data.survivedGrass);
      writer.Write(_data.survivedIce);
      writer.Write(_data.survivedLava);
      writer.Write(_data.survivedSpace);
      writer.Write(_data.survivedAll);
    }
  }

  static GameCenterSaveLoadManager read() {
    try {
      using (BinaryReader reader = new BinaryReader(File.Open(filePath, FileMode.Open))) {
        if (reader.ReadString() != fileHeader) {
          return null;
        }

        GameCenterSaveLoadManager data = new GameCenterSaveLoadManager();

        data.survivedGrass = reader.ReadBoolean();
        data.survivedIce = reader.ReadBoolean();
        data.survivedLava = reader.ReadBoolean();
        data.survivedSpace = reader.ReadBoolean();
        data.survivedAll = reader.ReadBoolean();

        return data;
      }
    }
    catch (IOException) {
      return null;
    }
  }

  bool survivedGrass;
  bool survivedIce;
  bool survivedLava;
  bool survivedSpace;
  bool survivedAll;
}
