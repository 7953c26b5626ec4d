/*
 * Reads and writes a line-based config format of "[NAME]" section openers, "[END_NAME]" closers
 * and "KEY=VALUE" entries, as a flat list of Node records. getConfig turns the text into that list
 * and saveConfig writes a list back, indented by nesting.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

public class ConfigManager
{
    private static byte[] StrToByteArray(string str)
    {
        var encoding = new UTF8Encoding();
        return encoding.GetBytes(str);
    }
	
	/// <summary>
	/// Returns an empty list for null or empty text.
	/// </summary>
	public static List<Node> getConfig(string configText)
	{
		List<Node> nodes = new List<Node>();
		
		if(string.IsNullOrEmpty(configText))
		{
			return nodes;
		}
		
		string []lines = configText.Split('\n');
		char []char_separator = {'='};
        foreach(var line in lines)
		{
			// Splits at the first '=' only, so a value can itself contain '='.
			string[] temp_data = line.Split(char_separator, 2);			

			for(int i=0; i< temp_data.Length; ++i)
			{
				temp_data[i] = temp_data[i].Trim();
			}
			
			// Lines that are blank after trimming, or start with '=', are skipped.
			if(string.IsNullOrEmpty(temp_data[0]))
			{
				continue;
			}
			
			// Uppercasing happens before section detection, so "[end_Audio]" becomes a Section_end
			// node named "AUDIO".
			temp_data[0] = temp_data[0].ToUpper();
			
			if(temp_data[0][0] == '[')
			{
				// Drops the first and last characters, on the assumption that the line ends with
				// ']'.
				string name = temp_data[0].Substring(1, temp_data[0].Length-2);
				
				if(name.Length >= 4 && name.Substring(0, 4) == "END_")
				{
					nodes.Add(new Node(NodeType.Section_end, name.Substring(4), string.Empty));
				}
				else
				{
					nodes.Add(new Node(NodeType.Section, name, string.Empty));
				}
			}
			else
			{
				// A value line needs an '=', since the second part is read.
				nodes.Add(new Node(NodeType.Value, temp_data[0], temp_data[1]));
			}
        }

        return nodes;
	}
	
	
	public static void saveConfig(IList<Node> data, string filename)
	{
		string pading = string.Empty;
		int pading_count = 0;

        TextWriter TxtWriter = new StreamWriter(filename);
        foreach (var node in data)
        {
            switch (node.type)
            {
            case NodeType.Section:
                TxtWriter.WriteLine(pading.PadLeft(pading_count) + "[" + node.name + "]");
                // Each open section indents its contents by three more spaces.
                pading_count += 3;
                break;

            case NodeType.Section_end:
                // The count is reduced before writing, so a closer lines up with its opener.
                pading_count -= 3;
                TxtWriter.WriteLine(pading.PadLeft(pading_count) + "[END_" + node.name + "]");
                TxtWriter.WriteLine(string.Empty);
                break;

            case NodeType.Value:
                TxtWriter.WriteLine(pading.PadLeft(pading_count) + node.name + "=" + node.value);
                break;
            }
        }

        TxtWriter.Close();
    }
}
