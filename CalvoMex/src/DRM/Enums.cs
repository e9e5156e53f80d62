/*
 * Maps each product to the enum that numbers its features, and turns a raw feature number into
 * that enum member's name. ProductFeature gives the enum type per product as data, while
 * GetFeatureName repeats the same eleven pairs in a switch. A new product therefore has to be
 * added in both places to keep them in step.
 */
using System;
using System.Collections.Generic;

namespace CalvoMex.DRM
{
    public class Enums
    {
        /// <summary>
        /// Holds the feature enum Type for each Product so it can be looked up at run time; its
        /// pairs match the cases in GetFeatureName.
        /// </summary>
        public static Dictionary<Product, Type> ProductFeature = new Dictionary<Product, Type>()
        {
            { Product.Audit , typeof(AuditFeature) },
            { Product.EzSlam , typeof(SlamFeature) },
            { Product.PL5 , typeof(Pl5Feature) },
            { Product.EZ3D , typeof(EZ3DFeature) },
            { Product.EZMotion , typeof(MotionFeature) },
            { Product.EZMatix , typeof(MatixFeature) },
            { Product.EZTools , typeof(EZToolFeature) },
            { Product.EZAnything , typeof(EZAnythingFeature) },
            { Product.EZSealScan , typeof(EZSealScanFeature) },
            { Product.MyPod , typeof(MyPodFeature) },
            { Product.IOManager , typeof(IOManagerFeature) },
        };

        /// <summary>
        /// Casts the number to the product's feature enum and returns its ToString. A number with
        /// no named member comes back as its digits: 99 gives "99" if no member has that value.
        /// </summary>
        public static string GetFeatureName(Product product, int feature)
        {
            switch (product)
            {
                case Product.Audit:
                    return ((AuditFeature)feature).ToString();

                case Product.EzSlam:
                    return ((SlamFeature)feature).ToString();

                case Product.PL5:
                    return ((Pl5Feature)feature).ToString();


                case Product.EZ3D:
                    return ((EZ3DFeature)feature).ToString();

                case Product.EZMotion:
                    return ((MotionFeature)feature).ToString();

                case Product.EZMatix:
                    return ((MatixFeature)feature).ToString();

                case Product.EZTools:
                    return ((EZToolFeature)feature).ToString();

                case Product.EZAnything:
                    return ((EZAnythingFeature)feature).ToString();

                case Product.EZSealScan:
                    return ((EZSealScanFeature)feature).ToString();

                case Product.MyPod:
                    return ((MyPodFeature)feature).ToString();

                case Product.IOManager:
                    return ((IOManagerFeature)feature).ToString();

                // Any Product without a case here throws, even if it has an entry in
                // ProductFeature.
                default:
                    throw new ArgumentOutOfRangeException(nameof(product), product, null);
            }
        }

    }
}
