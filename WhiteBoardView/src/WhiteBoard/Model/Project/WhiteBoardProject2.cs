using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;

using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.Model.Project
{
	/// <summary>
	/// Project file that also carries the page background pictures.
	/// A ".wbpx" file is a zip archive: the project XML of <see cref="WhiteBoardProject"/> as
	/// <see cref="PROJECT_ENTRY_NAME"/>, and each custom background picture under the name the XML gives it
	/// ("bgd_" + file name), and the picture file of each image object ("img_" + a hash of its path + "_" + file name, so
	/// that pictures named alike in other folders keep entries of their own; the XML names the file the object was saved
	/// from). Any other extension is saved as the plain project
	/// XML (".wbp"). Load reads both forms; the pictures are extracted into <see cref="TemporaryDirectoryPath"/>, and the
	/// image objects are pointed at theirs.
	/// </summary>
	public class WhiteBoardProject2 : WhiteBoardProject
	{
		public const string PROJECT_PACKAGE_FILE_EXTENSION = ".wbpx";

		const string PROJECT_ENTRY_NAME = "WhiteBoardProject.xml";

		const string BACKGROUND_FILE_PREFIX = "bgd_";

		const string IMAGE_FILE_PREFIX = "img_";

		/// <summary>
		/// Directory the background pictures of a loaded project are extracted to
		/// (the application's project temporary directory when not set).
		/// </summary>
		public string TemporaryDirectoryPath { get; set; }

		public override void Load(string fileName)
		{
			try
			{
				using (FileStream s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					if (!IsPackage(s))
					{
						this.Load(s);
						return;
					}

					using (ZipArchive archive = new ZipArchive(s, ZipArchiveMode.Read))
					{
						ZipArchiveEntry projectEntry = archive.GetEntry(PROJECT_ENTRY_NAME);
						if (projectEntry == null)
						{
							throw new WhiteBoardProjectException(string.Format("'{0}' not found in the project file.", PROJECT_ENTRY_NAME));
						}

						string tempDir = this.TemporaryDirectoryPath ?? WhiteBoard.Model.Application.ApplicationModel.ProjectTemporaryDirectoryPath;
						foreach (ZipArchiveEntry entry in archive.Entries)
						{
							string name = Path.GetFileName(entry.FullName);
							if (!name.StartsWith(BACKGROUND_FILE_PREFIX, StringComparison.OrdinalIgnoreCase)
								&& !name.StartsWith(IMAGE_FILE_PREFIX, StringComparison.OrdinalIgnoreCase)) continue;

							Directory.CreateDirectory(tempDir);
							using (Stream src = entry.Open())
							using (FileStream dst = new FileStream(Path.Combine(tempDir, name), FileMode.Create, FileAccess.Write))
							{
								src.CopyTo(dst);
							}
						}

						using (Stream projectStream = projectEntry.Open())
						{
							this.Load(projectStream);
						}

						foreach (IImageDrawingObject image in GetImageDrawingObjects())
						{
							string extracted = Path.Combine(tempDir, ImageEntryName(image.ImageFileName));
							if (File.Exists(extracted))
							{
								image.ImageFileName = extracted;
							}
						}
					}
				}
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.ToString(), MethodBase.GetCurrentMethod(), ex);
			}
		}

		/// <summary>
		/// A ".wbpx" file gets the zip archive; any other file the plain project XML.
		/// </summary>
		protected override void SaveFile(FileStream stream)
		{
			if (!string.Equals(Path.GetExtension(stream.Name), PROJECT_PACKAGE_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
			{
				base.SaveFile(stream);
				return;
			}

			using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
			{
				using (Stream projectStream = archive.CreateEntry(PROJECT_ENTRY_NAME).Open())
				{
					this.Save(projectStream);
				}

				var added = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (IDrawingBoard board in this.DrawingBoards)
				{
					foreach (IDrawingPage page in board.DrawingPages)
					{
						if (page.BackgroundType != BackgroundType.CustomPicture || !File.Exists(page.BackgroundFileName)) continue;

						string name = BACKGROUND_FILE_PREFIX + Path.GetFileName(page.BackgroundFileName);
						if (!added.Add(name)) continue;

						archive.CreateEntryFromFile(page.BackgroundFileName, name);
					}
				}

				foreach (IImageDrawingObject image in GetImageDrawingObjects())
				{
					if (image.ImageData != null || !File.Exists(image.ImageFileName)) continue;

					string name = ImageEntryName(image.ImageFileName);
					if (!added.Add(name)) continue;

					archive.CreateEntryFromFile(image.ImageFileName, name);
				}
			}
		}

		/// <summary>
		/// The package entry of an image object's picture: one name a path (FNV-1a of the path, as Windows paths ignore case).
		/// </summary>
		static string ImageEntryName(string imageFileName)
		{
			uint hash = 2166136261;
			foreach (char c in imageFileName.ToUpperInvariant()) hash = (hash ^ c) * 16777619;
			return IMAGE_FILE_PREFIX + hash.ToString("x8") + "_" + Path.GetFileName(imageFileName);
		}

		/// <summary>
		/// The image objects of every page, also those inside groups.
		/// </summary>
		IEnumerable<IImageDrawingObject> GetImageDrawingObjects()
		{
			var objects = new Stack<IDrawingObject>();
			foreach (IDrawingBoard board in this.DrawingBoards)
			{
				foreach (IDrawingPage page in board.DrawingPages)
				{
					foreach (IDrawingObject obj in page.DrawingObjects)
					{
						objects.Push(obj);
					}
				}
			}
			while (objects.Count > 0)
			{
				IDrawingObject obj = objects.Pop();
				var group = obj as IDrawingObjectGroup;
				if (group != null)
				{
					foreach (IDrawingObject child in group.DrawingObjects)
					{
						objects.Push(child);
					}
				}
				var image = obj as IImageDrawingObject;
				if (image != null && !string.IsNullOrEmpty(image.ImageFileName))
				{
					yield return image;
				}
			}
		}

		/// <summary>
		/// Whether the stream starts with a zip local file header; the position is left at the start.
		/// </summary>
		static bool IsPackage(Stream stream)
		{
			byte[] head = new byte[4];
			int read = stream.Read(head, 0, head.Length);
			stream.Seek(0, SeekOrigin.Begin);
			return read == 4 && head[0] == 'P' && head[1] == 'K' && head[2] == 3 && head[3] == 4;
		}
	}
}
