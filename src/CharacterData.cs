/*
 * Saves and restores the world's placed characters in CharacterData.pix inside the world folder.
 * CompressData writes the character count as one character. Then, for each character, it writes
 * its voxel ID as one character followed by a line of invariant-culture x,y,z coordinates.
 * DecompressData reads them back in the same order. For each entry it asks the ID's voxel game
 * object to spawn the character at that position.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using TelsaVel;

public class CharacterData : MonoBehaviour
{
	/// <summary>
	/// Characters to save; their positions are taken from their transforms at save time.
	/// </summary>
	public List<Character_AI> m_Data = new List<Character_AI>();

	void Awake()
	{
		Global.characterData = this;
	}

	public void SaveData()
	{
		if (!Directory.Exists(TelsaVel.Engine.WorldPath))
		{
			Directory.CreateDirectory(TelsaVel.Engine.WorldPath);
		}

		// Replaces any earlier save file with the current list.
		Global.WriteFile(TelsaVel.Engine.WorldPath + "CharacterData.pix", CompressData());
        Debug.Log("Characters Saved");
	}

	public void LoadData()
	{
		if (File.Exists(TelsaVel.Engine.WorldPath + "CharacterData.pix"))
		{
			DecompressData(Global.ReadFile(TelsaVel.Engine.WorldPath + "CharacterData.pix"));
		}
	}

    public string CompressData()
    {
        string finalStr = string.Empty;

        using (StringWriter stringWriter = new StringWriter())
        {
            // Total character count
            int total = m_Data.Count;
            // The count is stored as a single UTF-16 code unit, so it must lie between 0 and 65535
            // to read back correctly.
            stringWriter.Write((char)total);

            int id = 0;
            Vector3 pos;
            for (int i = 0; i < total; i++)
            {
                id = m_Data[i].voxelID;
                pos = m_Data[i].transform.position;

                stringWriter.Write((char)id);
                // The ID character sits directly before the coordinates with no separator, and
                // WriteLine ends the record, so DecompressData can use Read then ReadLine.
                stringWriter.WriteLine(pos.x.ToString(CultureInfo.InvariantCulture) + ',' + pos.y.ToString(CultureInfo.InvariantCulture) + ',' + pos.z.ToString(CultureInfo.InvariantCulture));
            }

            finalStr = stringWriter.ToString();
            stringWriter.Flush();
        }

        return finalStr;
    }

	public void DecompressData(string data)
	{
		using(StringReader st = new StringReader(data))
		{
            // Load Total character count
            int total = st.Read();

            int id = 0;
            Vector3 id_pos;
            for (int i = 0; i < total; i++)
            {
                id = st.Read();
                id_pos = ToVector3(st.ReadLine());

                // Only voxel types that carry VoxelCharacterEvents spawn anything; other IDs are
                // read and skipped.
                GameObject go = TelsaVel.Engine.GetVoxelGameObject((ushort)id);
                if (go.GetComponent<TelsaVel.VoxelCharacterEvents>() != null)
                {
                    go.GetComponent<TelsaVel.VoxelCharacterEvents>().SpawnCharacter(id_pos, (ushort)id);
                }

            }
		}
	}

	/// <summary>
	/// Returns the zero vector unless there are exactly three comma-separated parts; any part that
	/// fails to parse stays 0.
	/// </summary>
	Vector3 ToVector3(string st)
	{
		string[] temp = st.Split(',');
		Vector3 result = Vector3.zero;
		
		if(temp.Length == 3)
		{
			float.TryParse(temp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x);
			float.TryParse(temp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y);
			float.TryParse(temp[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z);
		}
		return result;
	}
}
