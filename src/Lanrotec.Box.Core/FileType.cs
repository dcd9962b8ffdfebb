/*
 * Classifies files by extension and maps extensions to MIME types. A static constructor fills six
 * extension arrays and registers them under category keys in FileTypeExtensions. Only after that
 * does it build the MIME table from every listed extension, so all shared static state is ready
 * before any method runs. GetType lowercases a name's extension, looks through shortcut extensions
 * to the inner one, and parses the matching category key into FileTypes, falling back to Doc.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrotec.Box.Core
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public class FileType
    {
        public static Dictionary<string, string> FilesMime;
        public static string[] VideoExtensions;
        public static string[] MusicExtensions;
        public static string[] ImageExtensions;
        public static string[] DocumentExtensions;
        public static string[] CompressExtensions;
        public static string[] AppExtensions;
        public static Dictionary<string, string[]> FileTypeExtensions;

        static FileType()
        {
            // Splitting on '.' drops the dots and, because the string starts with one, leaves an
            // empty first entry: ".bmp.jpeg" gives ["", "bmp", "jpeg"].
            ImageExtensions = ".bmp.jpeg.gif.jpg.png".Split('.');
            // Entries repeat inside this list and across lists (asf twice here; mp4, dat and m3u
            // also in the audio list), so every consumer must tolerate duplicates.
            VideoExtensions = ".110mp.110mp4.11mdr.12m2t.264.2m2ts.2m2v.3g2.3gp2.3gp.3gpp.3ivx.3mm.3p2.3pr.4hm.4xm.60d.606.71f.787.8mp.8pm.8pr.8pr.8vse.9mp.9pr.a64.aa.aac.aaf.aaf.aank.aas.aax.ac3.accp.ace.ac.acp.act.acv.acv.adf.adp.ads.adts.adt.adv.adx.adz.aep.afd.afm.afp.aif.aifc.aiff.aj.ale.amc.aml.amr.amv.amx.anf.aob.apd.api.ape.apl.apm.apr.apt.aqt.a.ar.arf.arg.arr.arv.asd.asf.asf.ass.ast.asx.awlive.axv.ay.b4s.bap.bbb.bc2b.bcws.bdmv.ben.bik.bix.bmk.bmu.bmv.bop.box.bsdiff.bsf.bsw.bu.bvr.byu.cam.cap.cdp.cdx.cef.cel.ces.cfp.cgi.cifs.cip.col.cool.cpcodec.cpd.cpk.cpl.cpt.crd.cri.crm.cvc.cvm.cvs.cvx.d2s.d3h.dag.dan.dap.ddec.dem.dex.df.dfa.dfx.dga.dgi.dh.dif.dip.dir.div3.divx.dli.dmb.dmsm.dmss.dmx.dnx.dot.dpa.dpg.dpl.dr9.dra.dsm.dsv.dts.dtshd.dtv.dtv.dv.dvr-ms.dvr.dvr.dvx.dxr.dzc.dzm.dzp.e2d.eazip.ec.ecms.edf.edl.edl.efv.efvx.eg4.egp.egp.emd.en.epm.epm.evo.exfd.exn.exp.f4p.f4v.f4w.f4x.fab.fbr.fcm.fcs.fct.ff.ffd.ffm.ffr.ffx.fhp.fl9.flc.fli.flp.flv.flv.fp.fpdx.fpe.fpi.fpj.fpk.fpv.fpx.frm.frw.fsz.fx2.fxg.fxz.g64.g7d.gib.gim.gmv.gnx.gqt.grd.gsb.gtp.gts.gvi.h10.h264.h265.hav.hdf.hdmov.hdv.hkm.hls.hm10.hmv.hmv.htv.hv2.i2v.ic3.icd.ic.icod.ico.icr.icy.idf.idx.ifo.ifv.iis.iks.imomo.imv.imx.ipj.irf.iso.it.ivc.ivf.ivm.iwf.ix.izz.izzy.jbf.jfm.jpv.jtv.k3g.m2s.m2t.m2ts.m2v.m3u.m3u8.mts.nut.ogm.ogv.vob.mkv.mov.avi.wmv.asf.mpg.rmvb.rm.3gp.dat.m3u.mp4.f4v.amr".Split('.');
            // Extensions shared with other categories, such as jar (also app) or mp4 (also video),
            // are classified by whichever category GetType reaches first.
            MusicExtensions = ".007.0048.6db.16sv.1bit.2cw.2sf.2sflib.32m.386.3gb.3gp.3ga.3ga2.3gpp.3ivx.3mm.411.4mp.4mp4.4xm.669.6cm.669.8bi.8cp.8ga.8med.8svx.95a.97m.97s.973.9ma.9mf.9ml.9mw.9xm.a2b.a2m.a2w.ab.abc.abc.abk.abk.abm.abw.ac3.ac3.ace.acv.ad.adz.adz.ae.aea.afc.afm.afx.ahx.aif.aif.aif2.aif3.aifc.aifc.aiffc.aix.aj.ajp.al.al.al.al2.ala.ale.alg.alk.alm.alv.am.amc.amd.amf.amg.amm.amu.amx.an.an.an8.ana.ana.anm.ans.ans.ao.ao.ao.aof.aof.aol.aon.aoo.aoo.ap.apc.apd.apf.apg.apl.apn.app.apr.aps.apw.aro.art.asds.asds.asf.asm.aso.ass.atm.atx.aud.aw.aw.awd.awm.ay.azm.azz.bak.bak.bam.bap.bcm.bd.bdd.bdl.bdp.bfx.bgt.bi.bin.bip.bk.bke.bke.bmk.bnd.bnk.bnp.bns.bnw.bo.boom.box.bp.bp.bp.bp.bp.bp.bp.bp.bp.bp.bpd.bpl.brg.brs.bsc.bso.bta.bun.bun.bvh.bvh.bvw.bwg.bwgl.bwm.bwm.bwp.bwv.bww.bxx.c01.c27.cd.cdfs.ch.chb.che.chh.chk.chn.cid.cidx.cif.cip.cmf.cms.cmv.cna.cob.cow.cpa.cq.cr.cri.csh.csk.cso.cso.ct.cw.cwf.dat.dax.db.db.dbo.dbz.dce.ddi.ded.dem.detn.dex.dfx.dll.dm.dm.dmf.dmg.dmn.dmod.dsc.dsm.dsp.dst.dtt.dts.dtsx.dtsx.dvf.dwd.dwf.dwm.dwp.ecs.egf.esf.evo.fim.fzc.fzf.fzl.fzs.gbs.gig.gio.gmd.gog.gsm.hdp.hdp.hdv.hip.hm.ibk.idct.ifp.igr.igr.igz.pk4.igz.larc.iiv.iiv.imf.imp.ims.imz.iscz.ism.its.iva.iwa.jag.jar.jmx.js.jt.jt.jt.jt.jt.lm.snd.skm.song.xap.jen.lif.lif.lmh.ltf.ltms.lus.m1a.m2a.m2ts.m3z.m3z.m4b.m4p.m4p.m4v.masc.mbm.mdb.mdc.mdd.mdf.mdn.mds.med.med.mey.mfc.mfsa.mgp.mgw.mid.mid.mjp.mkd.mki.mmf.mmf.mmi.mmr.mmz.mng.mo3.mo3.mod.mod.mod.mod.mod.mod.mdt.okt.s3m.mom.mov.mp2.mp3.mse.msh.mte.mti.mtm.mus.mvl.mx.mxmf.mxmf.ncb.ncw.ngg.nmt.nnp.npt.nra.nri.nsc.ntf.ntn.nts.nwc.ofr.off.ogg.ogm.okt.oma.omap.omf.oml.ooe.ool.ova.ovs.ozf.pa.pac.pat.pca.pds.pla.ply.pmp.pmp.potc.ppj.prg.pro.psw.psw.psw.psw.psw.psw.psw.psw.pt36.ptm.pts.ptxt.ptxt.pva.pvc.qaf.qdmf.qds.qlt.qnp.qns.qpk.qti.r3d.ra.rad.rad.rad.rad.rbs.ram.raw.rx2.rdmn.rg.rkr.rld.rmp.rft.rtf.rmx.rny.rol.rts.rtsx.rvw.sam.snd.sgc.sgt.sfk.skm.sm.smd.smf.smk.sml.smx.snd.snd.snd.snd.song.sow.spm.spx.sr.sr2.sud.sx3.syn.syw.syw2.syx.voc.tap.tc.thx.tiff.tm.tm2.tmc.tme.tmk.tmnt.tmx.toc.tsp.tta.txm.txw.u.ub.ultraft.um.um3.ust.uw.uwf.v.val.vcp.vdj.ves.vgm.vgm.vmd.vmf.vmk.vmt.voc.vqf.vqf.vyf.w01.wav.wma.wma.wam.waw.wax.wfl.wkosw.wow.wow.wow.wow.wow.wpp.wpp.wpp.wpp.wpp.wpp.wpp.wpp.wpp.wpp.wpp.wpp.ws3.wud.wv.wvc.wvp.x3m.xfs.xfs.xis.xp.xt.xtf.xwb.y92.ym.ymf.yox.array.zm4.zsm.mp4.m3u.m4a.aac.ogg.wma".Split('.');
            DocumentExtensions = ".doc.docx.xlsx.ppt.pptx.pdf.xls.txt.rtf.md".Split('.');
            CompressExtensions = ".zip.tar.iso.gz.7z".Split('.');
            AppExtensions = ".apk.ipa.jar.exe.sh.bat".Split('.');

            // Keys double as FileTypes names: GetType parses the matching key case-insensitively,
            // so renaming a key changes classification.
            var exs = new Dictionary<string, string[]>();
            exs.Add("image", ImageExtensions);
            exs.Add("video", VideoExtensions);
            exs.Add("audio", MusicExtensions);
            exs.Add("compress", CompressExtensions);
            exs.Add("document", DocumentExtensions);
            exs.Add("app", AppExtensions);
            FileTypeExtensions = exs;

            // InitMime reads FileTypeExtensions, so it must run after that field is assigned.
            InitMime();
        }

        /// <summary>
        /// 各类扩展名（不带点）对应的 MIME
        /// </summary>
        private static void InitMime()
        {
            // Distinct is required because ToDictionary throws on a repeated key and the lists
            // contain repeats; keys carry no dot, and the empty entry maps the bare ".".
            FilesMime = FileTypeExtensions.Values.SelectMany(o => o).Distinct().ToDictionary(o => o, o => System.Web.MimeMapping.GetMimeMapping("." + o));
        }

        /// <summary>
        /// 扩展名（如 ".png"）对应的 MIME，未列出的扩展名按系统的对应表
        /// </summary>
        public static string GetFileMime(string ex)
        {
            string mime;
            // The lookup strips leading dots and lowercases, so ".PNG" finds the "png" entry; a
            // miss passes the original string to MimeMapping, which returns a generic binary type
            // for unknown extensions.
            return FilesMime.TryGetValue(ex.TrimStart('.').ToLower(), out mime) ? mime : System.Web.MimeMapping.GetMimeMapping(ex);
        }

        /// <summary>
        /// Same classification, for callers that do not need the extension.
        /// </summary>
        public static FileTypes GetType(string name)
        {
            string ex;
            return GetType(name, out ex);
        }

        public static FileTypes GetType(string name, out string extension)
        {
            // GetExtension returns the extension with its dot, or an empty string when there is
            // none.
            var exName = System.IO.Path.GetExtension(name).ToLower();

            // The out value is the file's own extension, so "clip.mp4.lnk" reports ".lnk" while
            // classification continues with ".mp4".
            extension = exName;
            // For shortcut files the extension before .lnk or .url decides the type; a bare
            // "a.lnk" then has no inner extension and falls to Doc.
            if ((exName == ".url") || (exName == ".lnk"))
                exName = System.IO.Path.GetExtension(System.IO.Path.GetFileNameWithoutExtension(name)).ToLower();

            if (string.IsNullOrEmpty(exName))
                return FileTypes.Doc;

            // Contains compares exName, without its dot, against whole array entries. The first dictionary entry
            // with a match wins. When nothing matches, FirstOrDefault yields a default pair whose
            // Key is null.
            var fe = FileTypeExtensions.FirstOrDefault(o => o.Value.Contains(exName.Substring(1))).Key;
            if (string.IsNullOrEmpty(fe))
                return FileTypes.Doc;

            FileTypes t;
            // Parsing ignores case, so "image" matches a member named Image. A key with no
            // same-named FileTypes member ("document") is Doc too.
            if (Enum.TryParse<FileTypes>(fe, true, out t))
                return t;
            else
                return FileTypes.Doc;
        }
    }
}
