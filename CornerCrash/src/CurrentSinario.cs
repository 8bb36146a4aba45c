/*
 * Mutable scenario position: file, section, scenario text and an integer pointer, starting empty
 * and zero.
 */
namespace CornerCrash
{
	class CurrentSinario
	{
		public  string file;
		public  string section;
		public string sinario;
		public  int pnt;
		public CurrentSinario()
		{
			file ="";
			section="";
			sinario="";
			pnt = 0;
		}
	}
}
