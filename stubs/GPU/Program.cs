// Stand-in for the GPU-Z tool: "GPU.exe -dump <file>" writes <gpuz_dump> with one <card> per
// [GPU-Z] section of the machine file, each key a child element.
using System.Xml;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || args[0] != "-dump")
            return 1;
        using (XmlWriter writer = XmlWriter.Create(args[1], new XmlWriterSettings { Indent = true }))
        {
            writer.WriteStartElement("gpuz_dump");
            foreach (var card in MachineFile.Sections("GPU-Z"))
            {
                writer.WriteStartElement("card");
                foreach (var field in card)
                    writer.WriteElementString(field.Key, field.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        return 0;
    }
}
