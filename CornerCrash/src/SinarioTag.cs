/*
 * Runs scenario tags against the shared SinarioEngine. findTagEnd finds where a tag ends, and Exec
 * sends a tag name with its attribute dictionary to the matching TagFunc handler and returns the
 * index the caller continues from. Handlers receive the current scenario record and the section
 * stack by reference. This lets Section push the current record, EndSection replace it with the
 * popped one, and NextStage clear the stack and start a new file or section. Most handlers only
 * validate attributes and forward to one engine call, returning the index unchanged, and names not
 * listed in Exec also leave the index unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using Belvedex;
using Belvedex.System;
using Belvedex.Draw;


namespace CornerCrash
{
    internal class SinarioTag
    {
	    /// <summary>
	    /// Tag names matched by Exec; a constant's value is the text written in the scenario, which
	    /// can differ from the constant name, as transwait holds "wt" and lf holds "r".
	    /// </summary>
	    public class TagName
	    {
		    public const string section    = "section";
		    public const string endsection = "endsection";
		    
		    public const string nextstage  = "nextstage";
		    
		    public const string transwait  = "wt";
		    public const string soundwait  = "ws";
		    public const string wait       = "wait";
		    public const string lf         = "r";
		    public const string image      = "image";
		    public const string clear      = "clear";
		    public const string copylay    = "copylay";
		    public const string fadein     = "fadein";
		    public const string fadeout    = "fadeout";
		    public const string inbgm      = "fadeinbgm";
		    public const string outbgm     = "fadeoutbgm";
		    public const string playbgm    = "playbgm";
		    public const string stopbgm    = "stopbgm";

		    public const string playsound  = "playse";
		    public const string stopsound  = "stopse";
		    
      }
	    
	    /// <summary>
	    /// Created by GenInstance and used only as the source object passed to
	    /// CornerCrashException.
	    /// </summary>
	    private static SinarioTag instance = null;
	    private SinarioTag()
	    {
		    
	    }
	    
	    /// <summary>
	    /// Both public entry points call this first, so instance is set before any TagFunc handler,
	    /// reachable only through Exec, can throw with it.
	    /// </summary>
	    private static void GenInstance()
	    {
		    if(instance == null)
			    instance = new SinarioTag();
	    }
	    
	    /// <summary>
	    /// Returns the index of the next tag-end character at or after i, skipping tag-end
	    /// characters inside double-quoted values. A quote preceded by the escape character does
	    /// not close a value. Throws if no tag-end character remains or a quoted value is never
	    /// closed. If i is already at or past the end, i is returned unchanged.
	    /// </summary>
	    public static int findTagEnd(int i, string sinario)
	    {
		    GenInstance();
		    
		    int dquoteIndex = i;
		    int tagendIndex = i;
		    for(;i<sinario.Length;i++)
		    {
			    // Both searches restart from i on each pass, so once a quoted value has been
			    // skipped only the text after it is considered.
			    dquoteIndex = sinario.IndexOf(SinarioEngine.dquote, i);
			    tagendIndex = sinario.IndexOf(SinarioEngine.etagch, i);
			    
			    // Having no tag-end character after i is an error even when quotes remain.
			    if(tagendIndex == -1)
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "タグが閉じられていません。");
			    }
			    
			    // With no further quote, the next tag-end character is the result.
			    if(dquoteIndex == -1)
			    {
				    i = tagendIndex;
				    break;
			    }
			    else
			    {
				    // A tag-end character before the next quote lies outside any value and is the
				    // result.
				    if(tagendIndex < dquoteIndex)
				    {
					    i = tagendIndex;
					    break;
				    }
			    }
			    
			    // Otherwise the quote opens a value: scan from just after it for a quote whose
			    // previous character is not the escape character; starting at dquoteIndex+1 keeps
			    // i-1 inside the string. Example with a quote at 3, tag-end at 5, closing quote at
			    // 7 and tag-end at 8: this pass stops the scan at 7, the outer loop's increment
			    // moves i to 8, and the next pass returns 8.
			    i = dquoteIndex+1;
			    for(;i<sinario.Length;i++)
			    {
				    if((sinario[i] == SinarioEngine.dquote)
					    && (sinario[i-1] != SinarioEngine.escape))
					    break;
			    }
			    // The scan reached the end of the text without finding a closing quote.
			    if(i >= sinario.Length)
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "タグが閉じられていません。");
			    }
		    }
		    
		    return i;
	    }
	    
	    /// <summary>
	    /// Dispatches on the exact, case-sensitive tag name. sinarioinfo and stack are passed on by
	    /// reference so a handler's replacement of the record or changes to the stack reach the
	    /// caller. Only Section with a failed flag check and NextStage with a next attribute return
	    /// a value computed by the engine instead of the incoming index.
	    /// </summary>
	    public static int Exec(int index, string name, Dictionary<string,string> elm
		    , ref CurrentSinario sinarioinfo
		    , ref Stack<CurrentSinario> stack)
	    {
		    GenInstance();
		    
		    switch(name)
		    {
		    case TagName.section   : index = TagFunc.Section(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.endsection: index = TagFunc.EndSection(index, name, elm, ref sinarioinfo, ref stack); break;

		    case TagName.transwait : index = TagFunc.TransWait(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.wait      : index = TagFunc.Wait(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.lf        : index = TagFunc.LF(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.image     : index = TagFunc.LoadImage(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.clear     : index = TagFunc.ClearLayer(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.copylay   : index = TagFunc.CopyLayer(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.fadein    : index = TagFunc.FadeInImage(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.fadeout   : index = TagFunc.FadeOutImage(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.inbgm     : index = TagFunc.FadeInBGM(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.outbgm    : index = TagFunc.FadeOutBGM(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.playbgm   : index = TagFunc.PlayBGM(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.stopbgm   : index = TagFunc.StopBGM(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.playsound : index = TagFunc.PlaySE(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.stopsound : index = TagFunc.StopSE(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.soundwait : index = TagFunc.WaitSE(index, name, elm, ref sinarioinfo, ref stack); break;
		    case TagName.nextstage : index = TagFunc.NextStage(index, name, elm, ref sinarioinfo, ref stack); break;
		    
		    // Unknown tag names are ignored and the index is returned as received.
		    default:
			    break;
		    }
		    
		    return index;
	    }
	    
	    
	    private class TagFunc
	    {
		    /// <summary>
		    /// Enters a named section unless its flag conditions fail; the name attribute is
		    /// required. Passing the checks sets sinarioinfo.pnt to the end of the section as found
		    /// by findEndSection, pushes that record, then switches the current section name and
		    /// returns index so execution goes on inside the section. EndSection later pops the
		    /// pushed record back.
		    /// </summary>
		    public static int Section(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
	    	    {
			    if(!elm.ContainsKey("name"))
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "セクション名が設定されていません。");
			    }
			    
			    if(elm.ContainsKey("upflags"))
			    {
				    // Spaces, tabs and newlines are removed before splitting on commas, so " a,
				    // b\n" gives the flags "a" and "b".
				    string tmp = elm["upflags"];
				    tmp = tmp.Replace(" ","");
				    tmp = tmp.Replace("\t","");
				    tmp = tmp.Replace("\n","");
				    string[] flags = tmp.Split(char.Parse(","));
				    // A failed up-flag condition skips the section: the end-section position is
				    // returned and nothing is pushed. When both upflags and downflags are present,
				    // both checks must pass.
				    if(!FlagConditionTbl.getInstance().IsUpFlags(flags))
				    {
					    return SinarioEngine.getInstance().findEndSection(index);
				    }
			    }
			    if(elm.ContainsKey("downflags"))
			    {
				    string tmp = elm["downflags"];
				    tmp = tmp.Replace(" ","");
				    tmp = tmp.Replace("\t","");
				    tmp = tmp.Replace("\n","");
				    string[] flags = tmp.Split(char.Parse(","));
				    if(!FlagConditionTbl.getInstance().IsDownFlags(flags))
				    {
					    return SinarioEngine.getInstance().findEndSection(index);
				    }
			    }

			    // pnt is set before the push, so the pushed record carries the end-of-section
			    // position.
			    sinarioinfo.pnt = SinarioEngine.getInstance().findEndSection(index);
			    
			    stack.Push( sinarioinfo );
			    sinarioinfo.section = elm["name"];
			    
			    return index;
		    }
		    
		    public static int EndSection(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    // An endsection with nothing pushed has no record to return to and throws with the
			    // current section name.
			    if(stack.Count == 0)
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "セクション" + sinarioinfo.section + "の戻り先がありません。");
			    }
			    
			    // The popped record replaces the caller's current one; the returned index is still
			    // the incoming one.
			    sinarioinfo = stack.Pop();
			    return index;
		    }
		    
		    /// <summary>
		    /// Without a next attribute, records the current index in pnt, exits the engine and
		    /// saves the layers, staying in the same file and section. With next, the value is
		    /// "file:section" or just "section": "stage2:intro" sets file stage2 and section intro,
		    /// "stage2:" sets file stage2 and an empty section, and "intro" keeps the file and sets
		    /// section intro. Only the first colon splits the value.
		    /// </summary>
		    public static int NextStage(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    if(!elm.ContainsKey("next"))
			    {
				    sinarioinfo.pnt = index;
				    
				    SinarioEngine.getInstance().Exit();
				    SinarioEngine.getInstance().SaveLayer();
				    
				    return index;
			    }
			    
			    string tmp = elm["next"];
			    int ind = tmp.IndexOf(":");
			    
			    string next_file = null;
			    string next_section = null;
			    
			    if(ind != -1)
			    {
				    next_file = tmp.Substring(0, ind);
				    
				    if(ind < tmp.Length-1)
				    {
					    next_section = tmp.Substring(ind+1);
				    }
				    else
				    {
					    next_section = "";
				    }
			    }
			    else
			    {
				    next_section = tmp;
			    }
			    
			    if(next_file != null)
			    {
				    sinarioinfo.file = next_file;
			    }
			    
			    // next_section is never null after parsing, so the section is always replaced.
			    if(next_section != null)
			    {
				    sinarioinfo.section = next_section;
			    }
			    
			    // Enclosing sections are discarded, so no later endsection can return into the
			    // previous position.
			    stack.Clear();
			    
			    // File and section are updated before LayerInit and SectionInit run; the index
			    // SectionInit returns becomes both pnt and the result, and Exit is called last.
			    SinarioEngine.getInstance().LayerInit();
			    index = SinarioEngine.getInstance().SectionInit();
			    
			    sinarioinfo.pnt = index;
			    
			    SinarioEngine.getInstance().Exit();
			    return index;
		    }
		    
		    /// <summary>
		    /// These three tags take no attributes and each makes one engine call: wt calls
		    /// TransWait, wait calls Break and r calls SetLF.
		    /// </summary>
		    public static int TransWait(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.getInstance().TransWait();
			    return index;
		    }
		    
		    public static int Wait(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.getInstance().Break();
			    return index;
		    }
		    
		    public static int LF(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.getInstance().SetLF();
			    return index;
		    }
		    
		    /// <summary>
		    /// Loads the file in storage into the layer named by layer, and both attributes are
		    /// required. page must be exactly "back" or "fore" and defaults to Fore; any other
		    /// value throws. x and y default to 0 and are parsed with int.Parse, whose errors are
		    /// rethrown as CornerCrashException: x="12a" gives the format message and
		    /// x="99999999999" the overflow message.
		    /// </summary>
		    public static int LoadImage(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    if(!elm.ContainsKey("storage"))
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "ファイル名が指定されていません。");
			    }
			    
			    if(!elm.ContainsKey("layer"))
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "レイヤー名称が指定されていません。");
			    }
			    
			    string file = elm["storage"];
			    string layername = elm["layer"];
			    SinarioEngine.Page page = SinarioEngine.Page.Fore;
			    
			    if(elm.ContainsKey("page"))
			    {
				    if(elm["page"] == "back")
					    page = SinarioEngine.Page.Back;
				    else if(elm["page"] == "fore")
					    page = SinarioEngine.Page.Fore;
				    else
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "ページ属性に指定された値" + elm["page"] + "は未定義です。");
				    }
			    }
			    
			    int x = 0;
			    int y = 0;
			    if(elm.ContainsKey("x"))
			    {
				    try
				    {
					    x = int.Parse(elm["x"]);
				    }
				    catch(FormatException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 x に指定された値" + elm["x"] + "は不正な形式です。");
					    
				    }
				    catch(OverflowException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 x に指定された" + elm["x"] + "は大きすぎる値です。");
				    }
			    }
			    
			    if(elm.ContainsKey("y"))
			    {
				    try
				    {
					    y = int.Parse(elm["y"]);
				    }
				    catch(FormatException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 y に指定された値" + elm["y"] + "は不正な形式です。");
					    
				    }
				    catch(OverflowException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 y に指定された" + elm["y"] + "は大きすぎる値です。");
				    }
			    }
			    
			    SinarioEngine.getInstance().LoadLayer(layername, file, x, y, page);
			    
			    return index;
		    }
		    
		    /// <summary>
		    /// layer is optional: without it every layer on the chosen page is cleared through
		    /// ClearLayers, and with it only that layer is cleared. page follows the same rules as
		    /// in LoadImage.
		    /// </summary>
		    public static int ClearLayer(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    string layername = null;
			    if(elm.ContainsKey("layer"))
			    {
				    layername = elm["layer"];
			    }
			    
			    SinarioEngine.Page page = SinarioEngine.Page.Fore;
			    
			    if(elm.ContainsKey("page"))
			    {
				    if(elm["page"] == "back")
					    page = SinarioEngine.Page.Back;
				    else if(elm["page"] == "fore")
					    page = SinarioEngine.Page.Fore;
				    else
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "ページ属性に指定された値" + elm["page"] + "は未定義です。");
				    }
			    }
			    
			    if(layername == null)
			    {
				    SinarioEngine.getInstance().ClearLayers(page);
			    }
			    else
			    {
				    SinarioEngine.getInstance().ClearLayer(layername, page);
			    }
			    
			    return index;
		    }
		    
		    /// <summary>
		    /// Unlike the other page checks, only "back" is accepted here; any other page value,
		    /// "fore" included, throws, and a missing page passes Fore to CopyLayer.
		    /// </summary>
		    public static int CopyLayer(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.Page page = SinarioEngine.Page.Fore;
			    
			    if(elm.ContainsKey("page"))
			    {
				    if(elm["page"] == "back")
					    page = SinarioEngine.Page.Back;
				    else
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "ページ属性に指定された値" + elm["page"] + "は未定義です。");
				    }
			    }
			    
			    SinarioEngine.getInstance().CopyLayer(page);
			    
			    return index;
		    }
		    
		    /// <summary>
		    /// time defaults to 1000 and is parsed like the coordinates in LoadImage before it is
		    /// passed to FadeinRequest. It is not range-checked, so 0 or negative values reach the
		    /// engine as given.
		    /// </summary>
		    public static int FadeInImage(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    int t = 1000;
			    
			    if(elm.ContainsKey("time"))
			    {
				    try
				    {
					    t = int.Parse(elm["time"]);
				    }
				    catch(FormatException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 x に指定された値" + elm["time"] + "は不正な形式です。");
				    }
				    catch(OverflowException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 x に指定された" + elm["time"] + "は大きすぎる値です。");
				    }
			    }
			    
			    SinarioEngine.getInstance().FadeinRequest(t);
			    
			    return index;
		    }

		    /// <summary>
		    /// Same time handling as FadeInImage, with the value passed to FadeoutRequest.
		    /// </summary>
		    public static int FadeOutImage(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    int t = 1000;
			    
			    if(elm.ContainsKey("time"))
			    {
				    try
				    {
					    t = int.Parse(elm["time"]);
				    }
				    catch(FormatException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 x に指定された値" + elm["time"] + "は不正な形式です。");
				    }
				    catch(OverflowException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "座標属性 x に指定された" + elm["time"] + "は大きすぎる値です。");
				    }
			    }
			    SinarioEngine.getInstance().FadeoutRequest(t);
			    return index;
		    }
		    
		    /// <summary>
		    /// storage is required. time defaults to 1000; a positive value fades the music in over
		    /// that time, while 0 or a negative value such as time="-5" starts it at once through
		    /// PlayBGM.
		    /// </summary>
		    public static int FadeInBGM(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    if(!elm.ContainsKey("storage"))
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "BGMファイル名が指定されていません。");
			    }
			    
			    string file = elm["storage"];
			    
			    int t = 1000;
			    
			    if(elm.ContainsKey("time"))
			    {
				    try
				    {
					    t = int.Parse(elm["time"]);
				    }
				    catch(FormatException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "指定された値" + elm["time"] + "は不正な形式です。");
				    }
				    catch(OverflowException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "指定された" + elm["time"] + "は大きすぎる値です。");
				    }
			    }
			    
			    if(t > 0)
			    	SinarioEngine.getInstance().InBGM(file, t);
			    else
			    	SinarioEngine.getInstance().PlayBGM(file);
			    
			    return index;
		    }
		    
		    /// <summary>
		    /// No storage is needed. A positive time fades the music out through OutBGM and 0 or
		    /// less stops it at once through StopBGM; the default is 1000.
		    /// </summary>
		    public static int FadeOutBGM(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    int t = 1000;
			    
			    if(elm.ContainsKey("time"))
			    {
				    try
				    {
					    t = int.Parse(elm["time"]);
				    }
				    catch(FormatException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "指定された値" + elm["time"] + "は不正な形式です。");
				    }
				    catch(OverflowException)
				    {
					    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "指定された" + elm["time"] + "は大きすぎる値です。");
				    }
			    }
			    if(t > 0)
				    SinarioEngine.getInstance().OutBGM(t);
			    else
				    SinarioEngine.getInstance().StopBGM();
			    
			    return index;
		    }
		    
		    /// <summary>
		    /// Starts the file in storage with no fade; storage is required.
		    /// </summary>
		    public static int PlayBGM(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    if(!elm.ContainsKey("storage"))
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "BGMファイル名が指定されていません。");
			    }
			    
			    string file = elm["storage"];
			    
			    SinarioEngine.getInstance().PlayBGM(file);
			    
			    return index;
		    }
		    
		    public static int StopBGM(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.getInstance().StopBGM();
			    return index;
		    }
		    
		    /// <summary>
		    /// Plays the sound effect in storage, which is required.
		    /// </summary>
		    public static int PlaySE(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    if(!elm.ContainsKey("storage"))
			    {
				    throw new CornerCrashException(instance, MethodInfo.GetCurrentMethod(), "SEファイル名が指定されていません。");
			    }
			    
			    string file = elm["storage"];
			    
			    SinarioEngine.getInstance().PlaySound(file);
			    
			    return index;
		    }
		    
		    /// <summary>
		    /// stopse and ws take no attributes; each makes a single engine call.
		    /// </summary>
		    public static int StopSE(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.getInstance().StopSound();
			    return index;
		    }
		    
		    public static int WaitSE(int index, string name, Dictionary<string,string> elm
			    , ref CurrentSinario sinarioinfo
			    , ref Stack<CurrentSinario> stack)
		    {
			    SinarioEngine.getInstance().SoundWait();
			    return index;
		    }
	    }
    }
}
