/*
 * Holds a mail container file path, a folder inside it and a recursion flag, and converts that
 * triple to and from one string. MakeString joins the file, the bl.bo.i() separator and the
 * folder, then a parameter separator and a flag string. Parse splits on the first file separator
 * and on the parameter separator after it. CombinePath and GetLastFolder join and split plain path
 * pieces.
 */
using System;
using Microsoft.Win32;

namespace Zaltenor.Toys{
	public class MailContainerPath{
		public string FilePath;
		public string Folder;
		public bool Recursively;
		
		public MailContainerPath(){
			this.Assign(string.Empty, string.Empty, false);
		}
		
		public MailContainerPath(string file){
			this.Assign(file, bl.bo.h(), false);
		}
		
		public MailContainerPath(string file, string folder){
			this.Assign(file, folder, false);
		}
		
		public MailContainerPath(string file, string folder, bool recursively){
			this.Assign(file, folder, recursively);
		}
		
		public void Assign(string file, string folder, bool recursively){
			this.FilePath   = file;
			// A null or empty folder is replaced by bl.bo.h().
			this.Folder     = string.IsNullOrEmpty(folder) ? bl.bo.h() : folder;
			this.Recursively = recursively;
		}

		public override string ToString(){
			return MakeString(this.FilePath, this.Folder, this.Recursively);
		}
		
		public static string MakeString(string file, string folder, bool recursively){
			string res = file;
				
			// An empty folder appends bl.bo.I() in place of the separator and folder.
			if(string.IsNullOrEmpty(folder)){
				res += bl.bo.I();
			}
			else{
				res = res + bl.bo.i() + folder;
			}
			res = res + bl.bo.J() + (recursively ? bl.bo.K() : bl.bo.j());
			return res;
		}

		public static MailContainerPath Parse(string path){
			int begin = path.IndexOf(bl.bo.i());
			// No separator, or one at index 0 that would leave an empty file path, gives null,
			// which TryParse reports as false.
			if(begin <= 0){return null;}
			MailContainerPath info = new MailContainerPath();
			info.FilePath = path.Substring(0, begin);
			int param     = path.IndexOf(bl.bo.J(), begin);
			// The flag is read only when at least one character follows the parameter separator;
			// otherwise everything after the file and its separator is taken as the folder.
			if(param > 0 && param < path.Length - 1){
				// Begin moves two characters past the separator's start. The folder runs from
				// there up to the parameter separator, and the flag is true only when the
				// character at param + 1 is 'T'.
				begin += 2;
				info.Recursively = path[param + 1] == 'T';
				info.Folder = path.Substring(begin, param - begin);
			}
			else{
				// Recursively keeps its default of false here.
				info.Folder = path.Substring(begin + 2);
			}
			return info;
		}

		public static bool TryParse(string path, out MailContainerPath out_path){
			out_path = MailContainerPath.Parse(path);
			return out_path != null;
		}
		
		public static string CombinePath(string path1, string path2){
			// путь может содержать имя файла
			string result = path1;

			// Exactly one bl.bo.h() is kept at the joint: when both sides have it, one is dropped
			// from path2, and when neither has it, one is inserted.
			if(result.EndsWith(bl.bo.h())){
				if(path2.StartsWith(bl.bo.h())){
					result += path2.Substring(1);
				}
				else{
					result += path2;
				}
			}
			else{
				if(path2.StartsWith(bl.bo.h())){
					result += path2;
				}
				else{
					result += bl.bo.h() + path2;
				}
			}
			return result;
		}

		public static string GetLastFolder(string path){
			string res;
			// Only a backslash splits; with no backslash the whole string is returned, and a
			// trailing backslash gives an empty string.
			int index = path.LastIndexOf('\\');
			if(index >= 0){
				res = path.Substring(index + 1);
			}
			else{
				res = path;
			}
			return res;
		}
	}
}
