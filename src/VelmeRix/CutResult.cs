using System;
using System.Collections.Generic;

namespace VelmeRix;

/// <summary>
/// 全拆，标准拆分，拆分结果： 
/// Spilt.SpiltResult1：返回主码是这样的关系，如果主码根是H，末笔是S，H又可以拆成了丨、一、辶、冂，S可以拆成一、丷、丿，那么返回结果就是Spilt1-主码是HS的有：HS、H一S、H辶S、H冂S，也就是变成了全拆之后的主码，如果被拆分的是UO，那么结果就是UO,UAO
/// Spilt.SpiltResult2：返回的是次码是这样的关系，如果次码根是F，末笔是J，F又可以拆成了二、儿、几、土、二、又、扌，J可以拆成丿、𠃌、氵、艹，那么返回结果就是Spilt2-次码是FJ的有：FJ、F丿J、F氵J、F二J、F儿J、F几J、F土J、F二J、F又J、F扌J、F丿J、F𠃌J、F氵J、F艹J、FJJ，也就是变成了全拆之后的副码，如果被拆分的是UB，那么结果就是UB,UAB
/// 注：在输入法把文字打倒屏幕上，进行二次处理，才产生该SpiltResult1、SpiltResult2数据 
/// </summary>
public class CutResult
{
   /// <summary>
   /// Each inner list lines up by index with the code string at the same position in SpiltCodes1;
   /// both stay null until the text has been committed and processed a second time.
   /// </summary>
   public List<List<MaBiaoItem>>? SpiltResult1 { get; set; }

   public List<String>? SpiltCodes1 { get; set; }

   /// <summary>
   /// Each inner list lines up by index with the code string at the same position in SpiltCodes2,
   /// which holds the fully split secondary codes.
   /// </summary>
   public List<List<MaBiaoItem>>? SpiltResult2 { get; set; }

   public List<String>? SpiltCodes2 { get; set; }
}
