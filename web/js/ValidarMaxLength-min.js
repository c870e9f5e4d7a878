/* Corta el texto del control a la longitud máxima */
function ValidarMaxLength(c,n){if(c.value.length>n){c.value=c.value.substring(0,n);}}
