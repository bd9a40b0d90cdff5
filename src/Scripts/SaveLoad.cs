/*
 * Keeps the player's records and a saved grid in files under Application.persistentDataPath, using
 * BinaryFormatter. The shared instance loads records when it is created. Records are rewritten
 * only when a new best is accepted, and the grid is saved, deleted or loaded into GridToLoad on
 * request. Two nested binders limit which types each file may deserialize into.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveLoad
{

    private static SaveLoad _instance;

    public SaveLoad()
    {
        // Defaults come first, so RecordsData is usable when no records file exists or it can't be
        // read.
        RecordsData = new RecordsData();
        RecordsLoad();
    }

    public static SaveLoad Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaveLoad();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set only by a successful GridLoad; otherwise it keeps its previous value.
    /// </summary>
    public ExtendedGridObject GridToLoad { get; private set; }
    public RecordsData RecordsData { get; private set; }

    public void RecordsTrySaveNewRecords(Mode mode, Difficulty difficulty, float newRecord)
    {
        bool isSaveNeeded = RecordsData.TrySetNewRecord(mode, difficulty, newRecord);
        if (isSaveNeeded)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create overwrites any previous records file.
            FileStream file = File.Create(Application.persistentDataPath + "/records");
            bf.Serialize(file, RecordsData);
            file.Close();
        }
    }

    public bool RecordsLoad()
    {
        if (File.Exists(Application.persistentDataPath + "/records"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // Any type other than RecordsData makes the binder throw, which the catch below turns
            // into a false return, keeping the current RecordsData.
            bf.Binder = new RecordsBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/records", FileMode.Open);
            try
            {
                RecordsData = (RecordsData)bf.Deserialize(file);
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The finally block closes the stream on both success and failure.
                file.Close();
            }
            return true;
        }
        return false;
    }

    public void GridSave()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/savedGrid.sg");
        // Saves the grid state that GridScript exposes at the moment of the call, replacing any
        // earlier save.
        bf.Serialize(file, GridScript.Instance.CurrentGridObjectForSave);
        file.Close();
    }

    public bool GridRemove()
    {
        if (File.Exists(Application.persistentDataPath + "/savedGrid.sg"))
        {
            File.Delete(Application.persistentDataPath + "/savedGrid.sg");
            // Returns whether a save existed; ReturnMenu ignores the result.
            return true;
        }
        return false;
    }

    public bool GridLoad()
    {
        if (File.Exists(Application.persistentDataPath + "/savedGrid.sg"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new GridBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/savedGrid.sg", FileMode.Open);
            // Unlike RecordsLoad, there is no catch: a corrupt file or a rejected type throws to
            // the caller after the stream is closed.
            try
            {
                this.GridToLoad = (ExtendedGridObject)bf.Deserialize(file);
            }
            finally
            {
                file.Close();
            }
            return true;
        }
        return false;
    }

    private sealed class RecordsBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matches only on the full type name and ignores the assembly name, so RecordsData
            // loads whatever assembly name was written.
            if (typeName == typeof(RecordsData).FullName)
            {
                return typeof(RecordsData);
            }
            throw new SerializationException("Unexpected type in records file: " + typeName);
        }
    }

    private sealed class GridBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // First resolves the type with the recorded assembly name; if that fails, it looks the
            // name up in the game's own assembly.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null)
            {
                type = typeof(ExtendedGridObject).Assembly.GetType(typeName, false);
            }
            if (type != null && IsAllowed(type))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in saved grid file: " + typeName);
        }

        private static bool IsAllowed(Type type)
        {
            // Arrays are judged by their element type, so int[][] reaches int after two calls.
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            // A closed generic passes only if each argument passes, and then its definition is
            // judged. For example, List<int> checks int and then List<> from
            // System.Collections.Generic, while List<Action> fails on its delegate argument.
            if (type.IsGenericType && !type.IsGenericTypeDefinition)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
                type = type.GetGenericTypeDefinition();
            }
            // Any type from the game's assembly is accepted, and types from other assemblies
            // besides the core library are refused.
            if (type.Assembly == typeof(ExtendedGridObject).Assembly)
            {
                return true;
            }
            if (type.Assembly != typeof(string).Assembly)
            {
                return false;
            }
            // In the core library, only primitives, enums, strings, decimal, DateTime, TimeSpan
            // and System.Collections.Generic types pass.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan)
                || type.Namespace == "System.Collections.Generic";
        }
    }
}
