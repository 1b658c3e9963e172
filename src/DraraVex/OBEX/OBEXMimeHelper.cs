using System.Collections;

namespace DraraVex.OBEX
{
	/// <summary>
	/// Class for converting filenames to mimetypes.
	/// </summary>
	public class OBEXMimeHelper
	{
		/// <summary>
		/// Keys are compared exactly, case-sensitively and with any spaces, so some entries below
		/// that carry a trailing space, such as "htx ", match only a lookup with that same trailing
		/// space.
		/// </summary>
		private System.Collections.Hashtable MimeTypes = new System.Collections.Hashtable();
		
		/// <summary>
		/// Instatiate a new OBEXMimeHeleper object using the default MiemTypeList
		/// </summary>
		public OBEXMimeHelper()
		{
			// Lookups take an extension without the leading dot. Where one extension is listed
			// twice, only the first entry counts because AddMimeType ignores duplicates; for
			// example "fpx" stays "image/vnd.fpx".
			AddMimeType("3dm", "x-world/x-3dmf");
			AddMimeType("3dmf", "x-world/x-3dmf");
			AddMimeType("a", "application/octet-stream");
			AddMimeType("aab", "application/x-authorware-bin");
			AddMimeType("aam", "application/x-authorware-map");
			AddMimeType("aas", "application/x-authorware-seg");
			AddMimeType("abc", "text/vnd.abc");
			AddMimeType("acgi", "text/html");
			AddMimeType("afl", "video/animaflex");
			AddMimeType("ai", "application/postscript");
			AddMimeType("aif", "audio/x-aiff");
			AddMimeType("aifc", "audio/x-aiff");
			AddMimeType("aiff", "audio/x-aiff");
			AddMimeType("aim", "application/x-aim");
			AddMimeType("aip", "text/x-audiosoft-intra");
			AddMimeType("ani", "application/x-navi-animation");
			AddMimeType("aos", "application/x-nokia-9000-communicator-add-on-software");
			AddMimeType("aps", "application/mime");
			AddMimeType("arc", "application/octet-stream");
			AddMimeType("arj", "application/arj");
			AddMimeType("art", "image/x-jg");
			AddMimeType("asf", "video/x-ms-asf");
			AddMimeType("asm", "text/x-asm");
			AddMimeType("asp", "text/asp");
			AddMimeType("asx", "video/x-ms-asf");
			AddMimeType("au", "audio/x-au");
			AddMimeType("avi", "video/avi");
			AddMimeType("avs", "video/avs-video");
			AddMimeType("bcpio", "application/x-bcpio");
			AddMimeType("bin", "application/octet-stream");
			AddMimeType("bm", "image/bmp");
			AddMimeType("bmp", "image/bmp");
			AddMimeType("boo", "application/book");
			AddMimeType("book", "application/book");
			AddMimeType("boz", "application/x-bzip2");
			AddMimeType("bsh", "application/x-bsh");
			AddMimeType("bz", "application/x-bzip");
			AddMimeType("bz2", "application/x-bzip2");
			AddMimeType("c", "text/plain");
			AddMimeType("c++", "text/plain");
			AddMimeType("cat", "application/vnd.ms-pki.seccat");
			AddMimeType("cc", "text/plain");
			AddMimeType("ccad", "application/clariscad");
			AddMimeType("cco", "application/x-cocoa");
			AddMimeType("cdf", "application/cdf");
			AddMimeType("cer", "application/x-x509-ca-cert");
			AddMimeType("cha", "application/x-chat");
			AddMimeType("chat", "application/x-chat");
			AddMimeType("class", "application/java");
			AddMimeType("com", "application/octet-stream");
			AddMimeType("conf", "text/plain");
			AddMimeType("cpio", "application/x-cpio");
			AddMimeType("cpp", "text/x-c");
			AddMimeType("cpt", "application/x-cpt");
			AddMimeType("crl", "application/pkcs-crl");
			AddMimeType("crt", "application/x-x509-ca-cert");
			AddMimeType("csh", "text/x-script.csh");
			AddMimeType("css", "text/css");
			AddMimeType("cxx", "text/plain");
			AddMimeType("dcr", "application/x-director");
			AddMimeType("deepv", "application/x-deepv");
			AddMimeType("der", "application/x-x509-ca-cert");
			AddMimeType("dif", "video/x-dv");
			AddMimeType("dir", "application/x-director");
			AddMimeType("dl", "video/dl");
			AddMimeType("doc", "application/msword");
			AddMimeType("dot", "application/msword");
			AddMimeType("dp", "application/commonground");
			AddMimeType("drw", "application/drafting");
			AddMimeType("dump", "application/octet-stream");
			AddMimeType("dv", "video/x-dv");
			AddMimeType("dvi", "application/x-dvi");
			AddMimeType("dwf", "drawing/x-dwf (old)");
			AddMimeType("dwg", "image/x-dwg");
			AddMimeType("dxf", "image/x-dwg");
			AddMimeType("dxr", "application/x-director");
			AddMimeType("el", "text/x-script.elisp");
			AddMimeType("elc", "application/x-elc");
			AddMimeType("env", "application/x-envoy");
			AddMimeType("eps", "application/postscript");
			AddMimeType("es", "application/x-esrehber");
			AddMimeType("etx", "text/x-setext");
			AddMimeType("evy", "application/x-envoy");
			AddMimeType("exe", "application/octet-stream");
			AddMimeType("f", "text/plain");
			AddMimeType("f90", "text/plain");
			AddMimeType("fdf", "application/vnd.fdf");
			AddMimeType("fif", "image/fif");
			AddMimeType("fli", "video/x-fli");
			AddMimeType("flo", "image/florian");
			AddMimeType("flx", "text/vnd.fmi.flexstor");
			AddMimeType("fmf", "video/x-atomic3d-feature");
			AddMimeType("for", "text/plain");
			AddMimeType("fpx", "image/vnd.fpx");
			AddMimeType("fpx", "image/vnd.net-fpx");
			AddMimeType("frl", "application/freeloader");
			AddMimeType("funk", "audio/make");
			AddMimeType("g", "text/plain");
			AddMimeType("g3", "image/g3fax");
			AddMimeType("gif", "image/gif");
			AddMimeType("gl", "video/x-gl");
			AddMimeType("gsd", "audio/x-gsm");
			AddMimeType("gsm", "audio/x-gsm");
			AddMimeType("gsp", "application/x-gsp");
			AddMimeType("gss", "application/x-gss");
			AddMimeType("gtar", "application/x-gtar");
			AddMimeType("gz", "application/x-gzip");
			AddMimeType("gzip", "application/x-gzip");
			AddMimeType("h", "text/plain");
			AddMimeType("hdf", "application/x-hdf");
			AddMimeType("help", "application/x-helpfile");
			AddMimeType("hgl", "application/vnd.hp-hpgl");
			AddMimeType("hh", "text/plain");
			AddMimeType("hlb", "text/x-script");
			AddMimeType("hlp", "application/hlp");
			AddMimeType("hpg", "application/vnd.hp-hpgl");
			AddMimeType("hpgl", "application/vnd.hp-hpgl");
			AddMimeType("hqx", "application/binhex");
			AddMimeType("hta", "application/hta");
			AddMimeType("htc", "text/x-component");
			AddMimeType("htm", "text/html");
			AddMimeType("html", "text/html");
			AddMimeType("htmls", "text/html");
			AddMimeType("htt", "text/webviewhtml");
			AddMimeType("htx ", "text/html");
			AddMimeType("ice ", "x-conference/x-cooltalk");
			AddMimeType("ico", "image/x-icon");
			AddMimeType("idc", "text/plain");
			AddMimeType("ief", "image/ief");
			AddMimeType("iefs", "image/ief");
			AddMimeType("iges", "application/iges");
			AddMimeType("igs", "application/iges");
			AddMimeType("ima", "application/x-ima");
			AddMimeType("imap", "application/x-httpd-imap");
			AddMimeType("inf ", "application/inf");
			AddMimeType("ins", "application/x-internett-signup");
			AddMimeType("ip ", "application/x-ip2");
			AddMimeType("isu", "video/x-isvideo");
			AddMimeType("it", "audio/it");
			AddMimeType("iv", "application/x-inventor");
			AddMimeType("ivr", "i-world/i-vrml");
			AddMimeType("ivy", "application/x-livescreen");
			AddMimeType("jam ", "audio/x-jam");
			AddMimeType("jav", "text/plain");
			AddMimeType("java ", "text/x-java-source");
			AddMimeType("jcm ", "application/x-java-commerce");
			AddMimeType("jfif", "image/pjpeg");
			AddMimeType("jfif-tbnl", "image/jpeg");
			AddMimeType("jpe", "image/pjpeg");
			AddMimeType("jpeg", "image/jpeg");
			AddMimeType("jpg ", "image/pjpeg");
			AddMimeType("jps", "image/x-jps");
			AddMimeType("js ", "application/x-javascript");
			AddMimeType("jut", "image/jutvision");
			AddMimeType("kar", "audio/midi");
			AddMimeType("ksh", "application/x-ksh");
			AddMimeType("ksh", "text/x-script.ksh");
			AddMimeType("la ", "audio/nspaudio");
			AddMimeType("la ", "audio/x-nspaudio");
			AddMimeType("lam", "audio/x-liveaudio");
			AddMimeType("latex ", "application/x-latex");
			AddMimeType("lha", "application/lha");
			AddMimeType("lhx", "application/octet-stream");
			AddMimeType("list", "text/plain");
			AddMimeType("lma", "audio/x-nspaudio");
			AddMimeType("log ", "text/plain");
			AddMimeType("lsp ", "application/x-lisp");
			AddMimeType("lsp ", "text/x-script.lisp");
			AddMimeType("lsx", "text/x-la-asf");
			AddMimeType("ltx", "application/x-latex");
			AddMimeType("lzh", "application/x-lzh");
			AddMimeType("lzx", "application/octet-stream");
			AddMimeType("m", "text/x-m");
			AddMimeType("m1v", "video/mpeg");
			AddMimeType("m2a", "audio/mpeg");
			AddMimeType("m2v", "video/mpeg");
			AddMimeType("m3u ", "audio/x-mpequrl");
			AddMimeType("man", "application/x-troff-man");
			AddMimeType("map", "application/x-navimap");
			AddMimeType("mar", "text/plain");
			AddMimeType("mbd", "application/mbedlet");
			AddMimeType("mc$", "application/x-magic-cap-package-1.0");
			AddMimeType("mcd", "application/mcad");
			AddMimeType("mcf", "text/mcf");
			AddMimeType("mcp", "application/netmc");
			AddMimeType("me ", "application/x-troff-me");
			AddMimeType("mht", "message/rfc822");
			AddMimeType("mhtml", "message/rfc822");
			AddMimeType("mid", "audio/midi");
			AddMimeType("midi", "audio/midi");
			AddMimeType("mif", "application/x-frame");
			AddMimeType("mime ", "www/mime");
			AddMimeType("mjf", "audio/x-vnd.audioexplosion.mjuicemediafile");
			AddMimeType("mjpg ", "video/x-motion-jpeg");
			AddMimeType("mm", "application/base64");
			AddMimeType("mme", "application/base64");
			AddMimeType("mod", "audio/x-mod");
			AddMimeType("moov", "video/quicktime");
			AddMimeType("mov", "video/quicktime");
			AddMimeType("movie", "video/x-sgi-movie");
			AddMimeType("mp2", "audio/mpeg");
			AddMimeType("mp2", "video/x-mpeq2a");
			AddMimeType("mp3", "audio/x-mpeg-3");
			AddMimeType("mpa", "video/mpeg");
			AddMimeType("mpc", "application/x-project");
			AddMimeType("mpe", "video/mpeg");
			AddMimeType("mpeg", "video/mpeg");
			AddMimeType("mpg", "video/mpeg");
			AddMimeType("mpga", "audio/mpeg");
			AddMimeType("mpp", "application/vnd.ms-project");
			AddMimeType("mpt", "application/x-project");
			AddMimeType("mpv", "application/x-project");
			AddMimeType("mpx", "application/x-project");
			AddMimeType("mrc", "application/marc");
			AddMimeType("ms", "application/x-troff-ms");
			AddMimeType("mv", "video/x-sgi-movie");
			AddMimeType("my", "audio/make");
			AddMimeType("mzz", "application/x-vnd.audioexplosion.mzz");
			AddMimeType("nap", "image/naplps");
			AddMimeType("naplps", "image/naplps");
			AddMimeType("nc", "application/x-netcdf");
			AddMimeType("ncm", "application/vnd.nokia.configuration-message");
			AddMimeType("nif", "image/x-niff");
			AddMimeType("niff", "image/x-niff");
			AddMimeType("nix", "application/x-mix-transfer");
			AddMimeType("nsc", "application/x-conference");
			AddMimeType("nvd", "application/x-navidoc");
			AddMimeType("o", "application/octet-stream");
			AddMimeType("oda", "application/oda");
			AddMimeType("omc", "application/x-omc");
			AddMimeType("omcd", "application/x-omcdatamaker");
			AddMimeType("omcr", "application/x-omcregerator");
			AddMimeType("p", "text/x-pascal");
			AddMimeType("p10", "application/pkcs10");
			AddMimeType("p12", "application/pkcs-12");
			AddMimeType("p7a", "application/x-pkcs7-signature");
			AddMimeType("p7c", "application/x-pkcs7-mime");
			AddMimeType("p7m", "application/pkcs7-mime");
			AddMimeType("p7r", "application/x-pkcs7-certreqresp");
			AddMimeType("p7s", "application/pkcs7-signature");
			AddMimeType("part ", "application/pro_eng");
			AddMimeType("pas", "text/pascal");
			AddMimeType("pbm ", "image/x-portable-bitmap");
			AddMimeType("pcl", "application/vnd.hp-pcl");
			AddMimeType("pct", "image/x-pict");
			AddMimeType("pcx", "image/x-pcx");
			AddMimeType("pdb", "chemical/x-pdb");
			AddMimeType("pdf", "application/pdf");
			AddMimeType("pfunk", "audio/make");
			AddMimeType("pgm", "image/x-portable-graymap");
			AddMimeType("pic", "image/pict");
			AddMimeType("pict", "image/pict");
			AddMimeType("pkg", "application/x-newton-compatible-pkg");
			AddMimeType("pko", "application/vnd.ms-pki.pko");
			AddMimeType("pl", "text/x-script.perl");
			AddMimeType("plx", "application/x-pixclscript");
			AddMimeType("pm", "image/x-xpixmap");
			AddMimeType("pm4 ", "application/x-pagemaker");
			AddMimeType("pm5", "application/x-pagemaker");
			AddMimeType("png", "image/png");
			AddMimeType("pnm", "application/x-portable-anymap");
			AddMimeType("pot", "application/mspowerpoint");
			AddMimeType("pov", "model/x-pov");
			AddMimeType("ppa", "application/vnd.ms-powerpoint");
			AddMimeType("ppm", "image/x-portable-pixmap");
			AddMimeType("pps", "application/mspowerpoint");
			AddMimeType("ppt", "application/mspowerpoint");
			AddMimeType("ppt", "application/x-mspowerpoint");
			AddMimeType("ppz", "application/mspowerpoint");
			AddMimeType("pre", "application/x-freelance");
			AddMimeType("prt", "application/pro_eng");
			AddMimeType("ps", "application/postscript");
			AddMimeType("psd", "application/octet-stream");
			AddMimeType("pvu", "paleovu/x-pv");
			AddMimeType("pwz ", "application/vnd.ms-powerpoint");
			AddMimeType("py ", "text/x-script.phyton");
			AddMimeType("pyc ", "applicaiton/x-bytecode.python");
			AddMimeType("qcp ", "audio/vnd.qcelp");
			AddMimeType("qd3 ", "x-world/x-3dmf");
			AddMimeType("qd3d ", "x-world/x-3dmf");
			AddMimeType("qif", "image/x-quicktime");
			AddMimeType("qt", "video/quicktime");
			AddMimeType("qtc", "video/x-qtc");
			AddMimeType("qti", "image/x-quicktime");
			AddMimeType("qtif", "image/x-quicktime");
			AddMimeType("ra", "audio/x-pn-realaudio");
			AddMimeType("ram", "audio/x-pn-realaudio");
			AddMimeType("ras", "image/x-cmu-raster");
			AddMimeType("rast", "image/cmu-raster");
			AddMimeType("rexx ", "text/x-script.rexx");
			AddMimeType("rf", "image/vnd.rn-realflash");
			AddMimeType("rgb ", "image/x-rgb");
			AddMimeType("rm", "audio/x-pn-realaudio");
			AddMimeType("rmi", "audio/mid");
			AddMimeType("rmm ", "audio/x-pn-realaudio");
			AddMimeType("rmp", "audio/x-pn-realaudio");
			AddMimeType("rmp", "audio/x-pn-realaudio-plugin");
			AddMimeType("rng", "application/vnd.nokia.ringing-tone");
			AddMimeType("rnx ", "application/vnd.rn-realplayer");
			AddMimeType("roff", "application/x-troff");
			AddMimeType("rp ", "image/vnd.rn-realpix");
			AddMimeType("rpm", "audio/x-pn-realaudio-plugin");
			AddMimeType("rt", "text/richtext");
			AddMimeType("rtf", "application/rtf");
			AddMimeType("rtx", "text/richtext");
			AddMimeType("rv", "video/vnd.rn-realvideo");
			AddMimeType("s", "text/x-asm");
			AddMimeType("s3m ", "audio/s3m");
			AddMimeType("saveme", "application/octet-stream");
			AddMimeType("sbk ", "application/x-tbook");
			AddMimeType("scm", "application/x-lotusscreencam");
			AddMimeType("sdml", "text/plain");
			AddMimeType("sdp ", "application/sdp");
			AddMimeType("sdr", "application/sounder");
			AddMimeType("sea", "application/sea");
			AddMimeType("set", "application/set");
			AddMimeType("sgm ", "text/sgml");
			AddMimeType("sgml", "text/sgml");
			AddMimeType("sh", "application/x-sh");
			AddMimeType("shar", "application/x-bsh");
			AddMimeType("shtml ", "text/html");
			AddMimeType("sid", "audio/x-psid");
			AddMimeType("sit", "application/x-stuffit");
			AddMimeType("skd", "application/x-koan");
			AddMimeType("skm ", "application/x-koan");
			AddMimeType("skp ", "application/x-koan");
			AddMimeType("skt ", "application/x-koan");
			AddMimeType("sl ", "application/x-seelogo");
			AddMimeType("smi ", "application/smil");
			AddMimeType("smil ", "application/smil");
			AddMimeType("snd", "audio/basic");
			AddMimeType("sol", "application/solids");
			AddMimeType("spc ", "application/x-pkcs7-certificates");
			AddMimeType("spc ", "text/x-speech");
			AddMimeType("spl", "application/futuresplash");
			AddMimeType("spr", "application/x-sprite");
			AddMimeType("sprite ", "application/x-sprite");
			AddMimeType("src", "application/x-wais-source");
			AddMimeType("ssi", "text/x-server-parsed-html");
			AddMimeType("ssm ", "application/streamingmedia");
			AddMimeType("sst", "application/vnd.ms-pki.certstore");
			AddMimeType("step", "application/step");
			AddMimeType("stl", "application/sla");
			AddMimeType("stp", "application/step");
			AddMimeType("sv4cpio", "application/x-sv4cpio");
			AddMimeType("sv4crc", "application/x-sv4crc");
			AddMimeType("svf", "image/vnd.dwg");
			AddMimeType("svr", "application/x-world");
			AddMimeType("swf", "application/x-shockwave-flash");
			AddMimeType("t", "application/x-troff");
			AddMimeType("talk", "text/x-speech");
			AddMimeType("tar", "application/x-tar");
			AddMimeType("tbk", "application/toolbook");
			AddMimeType("tcl", "application/x-tcl");
			AddMimeType("tcsh", "text/x-script.tcsh");
			AddMimeType("tex", "application/x-tex");
			AddMimeType("texi", "application/x-texinfo");
			AddMimeType("texinfo", "application/x-texinfo");
			AddMimeType("text", "text/plain");
			AddMimeType("tgz", "application/x-compressed");
			AddMimeType("tif", "image/x-tiff");
			AddMimeType("tiff", "image/tiff");
			AddMimeType("tr", "application/x-troff");
			AddMimeType("tsi", "audio/tsp-audio");
			AddMimeType("tsp", "audio/tsplayer");
			AddMimeType("tsv", "text/tab-separated-values");
			AddMimeType("turbot", "image/florian");
			AddMimeType("txt", "text/plain");
			AddMimeType("uil", "text/x-uil");
			AddMimeType("uni", "text/uri-list");
			AddMimeType("unis", "text/uri-list");
			AddMimeType("unv", "application/i-deas");
			AddMimeType("uri", "text/uri-list");
			AddMimeType("uris", "text/uri-list");
			AddMimeType("ustar", "application/x-ustar");
			AddMimeType("uu", "application/octet-stream");
			AddMimeType("uue", "text/x-uuencode");
			AddMimeType("vcd", "application/x-cdlink");
			AddMimeType("vcf", "text/x-vcard");
			AddMimeType("vcs", "text/x-vcalendar");
			AddMimeType("vda", "application/vda");
			AddMimeType("vdo", "video/vdo");
			AddMimeType("vew ", "application/groupwise");
			AddMimeType("viv", "video/vivo");
			AddMimeType("vivo", "video/vnd.vivo");
			AddMimeType("vmd ", "application/vocaltec-media-desc");
			AddMimeType("vmf", "application/vocaltec-media-file");
			AddMimeType("vmg", "text/x-vmessage");
			AddMimeType("vnt", "text/x-vnote");
			AddMimeType("voc", "audio/x-voc");
			AddMimeType("vos", "video/vosaic");
			AddMimeType("vox", "audio/voxware");
			AddMimeType("vqe", "audio/x-twinvq-plugin");
			AddMimeType("vqf", "audio/x-twinvq");
			AddMimeType("vql", "audio/x-twinvq-plugin");
			AddMimeType("vrml", "application/x-vrml");
			AddMimeType("vrt", "x-world/x-vrt");
			AddMimeType("vsd", "application/x-visio");
			AddMimeType("vst", "application/x-visio");
			AddMimeType("vsw ", "application/x-visio");
			AddMimeType("w60", "application/wordperfect6.0");
			AddMimeType("w61", "application/wordperfect6.1");
			AddMimeType("w6w", "application/msword");
			AddMimeType("wav", "audio/wav");
			AddMimeType("wb1", "application/x-qpro");
			AddMimeType("wbmp", "image/vnd.wap.wbmp");
			AddMimeType("web", "application/vnd.xara");
			AddMimeType("wiz", "application/msword");
			AddMimeType("wk1", "application/x-123");
			AddMimeType("wmf", "windows/metafile");
			AddMimeType("wml", "text/vnd.wap.wml");
			AddMimeType("wmlc ", "application/vnd.wap.wmlc");
			AddMimeType("wmls", "text/vnd.wap.wmlscript");
			AddMimeType("wmlsc ", "application/vnd.wap.wmlscriptc");
			AddMimeType("word ", "application/msword");
			AddMimeType("wp", "application/wordperfect");
			AddMimeType("wp5", "application/wordperfect");
			AddMimeType("wp6 ", "application/wordperfect");
			AddMimeType("wpd", "application/wordperfect");
			AddMimeType("wpd", "application/x-wpwin");
			AddMimeType("wq1", "application/x-lotus");
			AddMimeType("wri", "application/mswrite");
			AddMimeType("wrl", "model/vrml");
			AddMimeType("wrz", "model/vrml");
			AddMimeType("wsc", "text/scriplet");
			AddMimeType("wsrc", "application/x-wais-source");
			AddMimeType("wtk ", "application/x-wintalk");
			AddMimeType("xbm", "image/xbm");
			AddMimeType("xdr", "video/x-amt-demorun");
			AddMimeType("xgz", "xgl/drawing");
			AddMimeType("xif", "image/vnd.xiff");
			AddMimeType("xl", "application/excel");
			AddMimeType("xla", "application/excel");
			AddMimeType("xlb", "application/x-excel");
			AddMimeType("xlc", "application/x-excel");
			AddMimeType("xld ", "application/x-excel");
			AddMimeType("xlk", "application/x-excel");
			AddMimeType("xll", "application/x-excel");
			AddMimeType("xlm", "application/excel");
			AddMimeType("xls", "application/excel");
			AddMimeType("xls", "application/x-msexcel");
			AddMimeType("xlt", "application/excel");
			AddMimeType("xlv", "application/excel");
			AddMimeType("xlw", "application/x-msexcel");
			AddMimeType("xm", "audio/xm");
			AddMimeType("xml", "text/xml");
			AddMimeType("xmz", "xgl/movie");
			AddMimeType("xpix", "application/x-vnd.ls-xpix");
			AddMimeType("xpm", "image/xpm");
			AddMimeType("x-png", "image/png");
			AddMimeType("xsr", "video/x-amt-showrun");
			AddMimeType("xwd", "image/x-xwindowdump");
			AddMimeType("xyz", "chemical/x-pdb");
			AddMimeType("z", "application/x-compress");
			AddMimeType("zip", "application/x-compressed");
			AddMimeType("zip", "application/zip");
			AddMimeType("zoo", "application/octet-stream");
			AddMimeType("zsh", "text/x-script.zsh");



		}
		
		/// <summary>
		/// Keeps the first mapping for an extension and silently drops later ones, so the first
		/// line listed for an extension wins.
		/// </summary>
		private void AddMimeType(string Ext,string Mime)
		{
			if (!MimeTypes.ContainsKey(Ext))
				MimeTypes.Add(Ext,Mime);
		}


		/// <summary>
		/// Set up a MimeTypeHelper with a user supplied hashtable containing 
		/// file extensions and associated mime-types.
		/// </summary>
		/// <param name="MimeTypes">The mimetypes supported by the array.</param>
		public OBEXMimeHelper(System.Collections.Hashtable MimeTypes)
		{
			// A null table keeps the field's empty initial table, so every lookup then returns the
			// fallback type. A supplied table is used as is and is not filled with the default
			// list.
			if (MimeTypes != null)
				this.MimeTypes = MimeTypes;
		}

		/// <summary>
		/// Returns the associated mimetype, or "application/plain" 
		/// if the file extension is not registered.
		/// </summary>
		/// <param name="FileExtension">A file extension.</param>
		/// <returns>Associated mimetype.</returns>
		public virtual string GetMimeString(string FileExtension)
		{
			// The extension must match a key exactly; a null extension makes ContainsKey throw.
			if (MimeTypes.ContainsKey(FileExtension))
				return (string)MimeTypes[FileExtension];
			else
				return "application/plain";
		}
	}
}
