/*
 * Registers AutoMapper maps between database entities and view or request models. Category and
 * product entities are flattened into the shared ItemCode/ItemName shape of SelectedItems, and the
 * other pairs map by matching property names in both directions.
 */
using AutoMapper;
using VeldaLix.DbContexts;
using VeldaLix.Models;
using VeldaLix.ViewModels;
using VeldaLix.ViewModels.RequestModels;
using VeldaLix.ViewModels.ResponseModels;

namespace VeldaLix.AutoMapper;

public class MapperProfile : Profile
{
    public MapperProfile()
    {
        // These ForMember calls follow ReverseMap, so they configure the
        // ProductCategory-to-SelectedItems direction: for example, CategoryId fills ItemCode and
        // CategoryName fills ItemName.
        CreateMap<SelectedItems, ProductCategory>()
            .ReverseMap()
            .ForMember(dest => dest.ItemCode, opt => opt.MapFrom(src => src.CategoryId))
            .ForMember(dest => dest.ItemName, opt => opt.MapFrom(src => src.CategoryName));

        CreateMap<SelectedItems, Product>()
            .ReverseMap()
            .ForMember(dest => dest.ItemCode, opt => opt.MapFrom(src => src.ProductId))
            .ForMember(dest => dest.ItemName, opt => opt.MapFrom(src => src.ProductName));

        CreateMap<GenerateProductCodes, ProductsRandomCode>().ReverseMap();

        CreateMap<GetProductCodesViewModel, GetProductCodes>().ReverseMap();
        CreateMap<AddProductViewModel, Product>().ReverseMap();
        CreateMap<Product, AddProductViewModel>().ReverseMap();
        // CategoryName is set to null whenever the product's Category navigation is null, for
        // example when it was not loaded.
        CreateMap<Product, ProductDetailViewModel>()
            .ForMember(dest => dest.CategoryName, opt => opt.MapFrom(src => src.Category != null ? src.Category.CategoryName : null));
    }
}
