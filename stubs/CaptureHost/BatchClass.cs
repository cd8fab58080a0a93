// STAND-IN: the batch class file of the stand-in capture host, a plain text file of its own. One
// "Name=value" line each: IndexField=name|type, ImageType=type|multiple page (0/1)|description,
// BatchVariable=name, BatchField=name, Link=destination|source type|source, Password=letter,
// ImageFilePath=, TextFilePath=, SkipFirstPage=, KofaxPDFPath=, KofaxPDFReleaseScriptEnabled=,
// and Property=key=value for each custom property. Lines starting with # are comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kofax.ReleaseLib;

namespace CaptureHost
{
    public static class BatchClass
    {
        public static ReleaseSetupData Load(string fileName)
        {
            var setup = new ReleaseSetupData();
            foreach (string line in File.ReadAllLines(fileName).Where(l => 0 < l.Length && '#' != l[0]))
            {
                int equals = line.IndexOf('=');
                string name = line.Substring(0, equals), value = line.Substring(equals + 1);
                string[] parts = value.Split('|');
                switch (name)
                {
                    case "IndexField":
                        setup.IndexFields.Add(new IndexField(parts[0], setup.IndexFields.Count + 1, (KfxIndexFieldType)Enum.Parse(typeof(KfxIndexFieldType), parts[1])));
                        break;
                    case "ImageType":
                        setup.ImageTypes.Add(new ImageType(int.Parse(parts[0]), int.Parse(parts[1]), parts[2]));
                        break;
                    case "BatchVariable":
                        setup.BatchVariableNames.Add(value);
                        break;
                    case "BatchField":
                        setup.BatchFields.Add(value);
                        break;
                    case "Link":
                        setup.Links.Add(parts[0], (KfxLinkSourceType)Enum.Parse(typeof(KfxLinkSourceType), parts[1]), parts[2]);
                        break;
                    case "Password": setup.Password = value; break;
                    case "ImageFilePath": setup.ImageFilePath = value; break;
                    case "TextFilePath": setup.TextFilePath = value; break;
                    case "SkipFirstPage": setup.SkipFirstPage = int.Parse(value); break;
                    case "KofaxPDFPath": setup.KofaxPDFPath = value; break;
                    case "KofaxPDFReleaseScriptEnabled": setup.KofaxPDFReleaseScriptEnabled = bool.Parse(value); break;
                    case "Property":
                        int split = value.IndexOf('=');
                        setup.CustomProperties.Add(value.Substring(0, split), value.Substring(split + 1));
                        break;
                    default:
                        throw new InvalidDataException("Unknown batch class line: " + line);
                }
            }
            return setup;
        }

        public static void Save(string fileName, ReleaseSetupData setup)
        {
            var lines = new List<string>();
            lines.AddRange(setup.IndexFields.Select(field => "IndexField=" + field.Name + "|" + field.Type));
            lines.AddRange(setup.ImageTypes.Select(type => "ImageType=" + type.Type + "|" + type.MultiplePage + "|" + type.Description));
            lines.AddRange(setup.BatchVariableNames.Select(variable => "BatchVariable=" + variable));
            lines.AddRange(setup.BatchFields.Select(field => "BatchField=" + field));
            lines.AddRange(setup.Links.Select(link => "Link=" + link.Destination + "|" + link.SourceType + "|" + link.Source));
            lines.Add("Password=" + setup.Password);
            lines.Add("ImageFilePath=" + setup.ImageFilePath);
            lines.Add("TextFilePath=" + setup.TextFilePath);
            lines.Add("SkipFirstPage=" + setup.SkipFirstPage);
            lines.Add("KofaxPDFPath=" + setup.KofaxPDFPath);
            lines.Add("KofaxPDFReleaseScriptEnabled=" + setup.KofaxPDFReleaseScriptEnabled);
            lines.AddRange(setup.CustomProperties.Select(property => "Property=" + property.Name + "=" + property.Value));
            File.WriteAllLines(fileName, lines);
        }
    }
}
