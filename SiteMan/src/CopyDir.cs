/*
 * Copies a folder tree. Copy copies the source's files into the target, then, for each subfolder,
 * creates a folder of the same name under the target and recurses into it. The target folder must
 * already exist. The first failed file copy or folder creation stops the walk and returns false,
 * and whatever was already copied stays in place.
 */
using System.IO;

public class CopyDir
{
  private CopyDir() {}

  public static bool Copy(string sourceDir, string targetDir)
  {
    DirectoryInfo dirInfo = new DirectoryInfo(sourceDir);

    FileInfo[] files = dirInfo.GetFiles();
    bool result = CopyFiles(sourceDir, targetDir, files);
    if (!result)
    {
      return result;
    }

    DirectoryInfo[] dirs = dirInfo.GetDirectories();
    foreach (DirectoryInfo dir in dirs)
    {
      if (!CreateDir(targetDir, dir.Name))
      {
	return false;
      }
      string fullTargetDir = targetDir + "\\" + dir.Name;
      string fullSourceDir = sourceDir + "\\" + dir.Name;
      bool copyResult = Copy(fullSourceDir, fullTargetDir);
      if (!copyResult)
      {
	return copyResult;
      }
    }
    return true;
  }

  static bool Exist(string sourceDir, string targetDir)
  {
    DirectoryInfo dirInfo = new DirectoryInfo(sourceDir);

    FileInfo[] files = dirInfo.GetFiles();
    foreach (FileInfo file in files)
    {
      if (File.Exists(targetDir + "\\" + file))
      {
	return false;
      }
    }

    DirectoryInfo[] dirs = dirInfo.GetDirectories();
    foreach (DirectoryInfo dir in dirs)
    {
      string fullTargetDir = targetDir + "\\" + dir;
      if (Directory.Exists(fullTargetDir))
      {
	return false;
      }
    }
    return true;
  }

  static bool CopyFiles(string sourceDir, 
			string targetDir, 
			FileInfo[] files)
  {
    try
    {
      foreach (FileInfo file in files)
      {
	string targetFile = targetDir + @"\" + file.Name;
	string sourceFile = sourceDir + @"\" + file.Name;
	// File.Copy without overwrite, so any file already at the target fails the whole copy.
	File.Copy(sourceFile, targetFile);
      }
    }
    catch
    {
      return false;
    }
    return true;
  }

  static bool CreateDir(string path, string dirName)
  {
    bool ret = false;
    // An empty name or a missing parent gives false; a subfolder that already exists still counts
    // as success, because CreateSubdirectory does not fail for it.
    if (dirName.Length != 0)
    {
      DirectoryInfo dirInfo = new DirectoryInfo(path);
      if (dirInfo.Exists)
      {
	try
	{
	  dirInfo.CreateSubdirectory(dirName);
	  ret = true;
	}
	catch
	{
	}
      }
    }
    return ret;
  }
}
